/*
 * Finds the scene object named ObjectFactory and messages it. Its component instantiates the
 * ObjectList prefab whose name equals the request, and asserts when there is no factory or no
 * match.
 */
using UnityEngine;

public class ModelViewerObjectFctory : MonoBehaviour {
	
	public GameObject[] ObjectList;
	
	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// オブジェクトを生成する
	/// </summary>
	public static void CreateObject(string objectName){
		GameObject factory = GameObject.Find("ObjectFactory");
		if(factory) {
			factory.SendMessage("_CreateObject", objectName);
		} else {
			DebugUtility.Assert( false, "None Instance Factory" );
		}
	}
	void _CreateObject (string objectName) {
		GameObject createObject = null;
		foreach(GameObject obj in ObjectList){
			if(obj.name == objectName){
				createObject = obj;
				// Only the first match is used when names repeat.
				break;
			}
		}
		if(createObject){
			GameObject.Instantiate(createObject);
		} else {
			DebugUtility.Assert( false, "None Object" );
		}
	}
}
