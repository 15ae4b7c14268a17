/*
 * Adds components by class name to GameObjects whose names contain a given substring, searching a
 * hierarchy depth first. The AttachAll overloads start from each root object in the scene, Attach
 * tests the given object itself, and the private _Attach overloads recurse through its
 * descendants. In each pass, the two-pattern versions add at most one component per object and
 * prefer the first pattern.
 */
using UnityEngine;

public class AttachScript
{
	
	// シーン内の全ゲームオブジェクトを探す場合、
	// 親がないゲームオブジェクトだけに限定して指定した
	// コンポーネントを付ける
	public static void AttachAll(string aClassName ,   string aAttachString)
	{
		GameObject[] objs = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject obj in objs)
		{
			// Only roots are passed on because Attach already walks each root's descendants, so
			// passing children as well would add their components twice.
			if(obj.transform.parent == null)
			{
				Attach(obj , aClassName , aAttachString);
			}
		}
	}
	
	// シーン内の全ゲームオブジェクトを探す場合、
	// 親がないゲームオブジェクトだけに限定して指定した
	// コンポーネントを付ける
	public static void AttachAll(string aClassName , string aAttachString , string aClassName2 , string aAttachString2)
	{
		GameObject[] objs = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject obj in objs)
		{
			if(obj.transform.parent == null)
			{
				Attach(obj , aClassName , aAttachString , aClassName2 , aAttachString2);
			}
		}
	}

	public static void Attach(GameObject aGameObject , string aClassName , string aAttachString)
	{
		// The object itself is tested here because _Attach only looks at children.
		if(IsSame(aGameObject, aAttachString))
		{
			aGameObject.AddComponent(aClassName);
		}
		
		_Attach(aGameObject, aClassName, aAttachString);
	}

	public static void Attach(GameObject aGameObject , string aClassName , string aAttachString , string aClassName2 , string aAttachString2)
	{
		if(IsSame(aGameObject, aAttachString))
		{
			aGameObject.AddComponent(aClassName);
		}
		else if(IsSame(aGameObject, aAttachString2))
		{
			aGameObject.AddComponent(aClassName2);
		}
		
		_Attach(aGameObject, aClassName, aAttachString , aClassName2 , aAttachString2);
	}
	
	private static void _Attach(GameObject aGameObject , string aClassName , string aAttachString , string aClassName2 , string aAttachString2)
	{
		foreach(Transform child in aGameObject.transform)
		{
			if(child.childCount > 0)
			{
				_Attach(child.gameObject, aClassName, aAttachString , aClassName2 , aAttachString2);
			}
			
			if(IsSame(child.gameObject, aAttachString))
			{
				child.gameObject.AddComponent(aClassName);
			}
			else if(IsSame(child.gameObject, aAttachString2))
			{
				child.gameObject.AddComponent(aClassName2);
			}
		}
	}

	private static void _Attach(GameObject aGameObject , string aClassName , string aAttachString)
	{
		foreach(Transform child in aGameObject.transform)
		{
			if(child.childCount > 0)
			{
				_Attach(child.gameObject, aClassName, aAttachString);
			}
			
			if(IsSame(child.gameObject, aAttachString))
			{
				child.gameObject.AddComponent(aClassName);
			}
		}
	}
	
	
	private static bool IsSame(GameObject aGameObject, string aSameName)
	{
		// A match anywhere in the name counts: "Tree_Bill_01" contains "_Bill_" at index 4, so it
		// matches.
		int index = aGameObject.name.IndexOf(aSameName);

		return 0 <= index;
	}
}
