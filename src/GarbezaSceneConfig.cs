using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// objLists is created in Awake, so it is null if read before Awake runs.
/// </summary>
public class GarbezaSceneConfig : MonoBehaviour {
	[SerializeField]
	public TextAsset ScreenScript;
	[SerializeField]
	public GameObject[] Prefabs;
	public Dictionary<string, GameObject> objLists;

	void Awake()
	{
		objLists = new Dictionary<string, GameObject>();
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
