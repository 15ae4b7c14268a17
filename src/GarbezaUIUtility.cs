/*
 * Static helpers for NGUI scenes: local transform setters that keep the components they don't
 * touch, color, depth and collider changes across a hierarchy, component lookups, creation and
 * parenting that copy the parent's layer, layer masks, child searches and anchor lookups. Most
 * helpers that take a GameObject do nothing, or return null, when it is null. The component
 * lookups briefly activate an inactive object, so the color, depth and enable helpers also reach
 * components on an object that is itself switched off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GarbezaUIUtility
{
	/// <summary>
	/// Max is tested before min, so min wins if the bounds are swapped; for example, Clamp(15, 0,
	/// 10) gives 10 and Clamp(-3, 0, 10) gives 0.
	/// </summary>
	public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
	{
		T result = value;
		if(value.CompareTo(max) > 0)
			result = max;
		if(value.CompareTo(min) < 0)
			result = min;
		return result;
	}
	
	public static void SetRotationY(GameObject go, float y)
	{
		if(go != null)
		{
			// These set one local Euler angle, in degrees, and keep the other two.
			Vector3 angles = go.transform.localEulerAngles;
			go.transform.localEulerAngles = new Vector3(angles.x, y, angles.z);
		}
	}
	
	public static void SetRotationZ(GameObject go, float z)
	{
		if(go != null)
		{
			Vector3 angles = go.transform.localEulerAngles;
			go.transform.localEulerAngles = new Vector3(angles.x, angles.y, z);
		}
	}
	
	/// <summary>
	/// Z scale is always reset to 1, here and in the single-axis scale setters.
	/// </summary>
	public static void SetScale(GameObject go, float x, float y)
	{
		if(go != null)
		{
			go.transform.localScale = new Vector3(x, y, 1f);
		}
	}
		
	public static void SetScaleX(GameObject go, float x)
	{
		if(go != null)
		{
			float y = go.transform.localScale.y;
			go.transform.localScale = new Vector3(x, y, 1f);
		}
	}
	
	public static void SetScaleY(GameObject go, float y)
	{
		if(go != null)
		{
			float x = go.transform.localScale.x;
			go.transform.localScale = new Vector3(x, y, 1f);
		}
	}
	
	public static void SetPosition(GameObject go, Vector3 pos)
	{
		go.transform.localPosition = pos;
	}
	
	public static void SetPosition(GameObject go, float x, float y)
	{
		if(go != null)
		{
			float z = go.transform.localPosition.z;
			
			SetPosition(go, x, y, z);
		}
	}
	
	public static void SetPosition(GameObject go, float x, float y, float z)
	{
		if(go != null)
		{
			go.transform.localPosition = new Vector3(x, y, z);
		}
	}
	
	public static void SetPositionX(GameObject go, float x)
	{
		if(go != null)
		{
			float y = go.transform.localPosition.y;
			float z = go.transform.localPosition.z;
			
			SetPosition(go, x, y, z);
		}
	}
	
	public static void SetPositionY(GameObject go, float y)
	{
		if(go != null)
		{
			float x = go.transform.localPosition.x;
			float z = go.transform.localPosition.z;
			
			SetPosition(go, x, y, z);
		}
	}
	
	public static void SetPositionZ(GameObject go, float z)
	{
		if(go != null)
		{
			float x = go.transform.localPosition.x;
			float y = go.transform.localPosition.y;
			
			SetPosition(go, x, y, z);
		}
	}
	
	public static Vector3 GetPosition(GameObject go)
	{
		Vector3 res = new Vector3(0.0f, 0.0f, 0.0f);
		
		if(go != null)
		{
			res = go.transform.localPosition;
		}
		
		return res;
	}
	
	public static void SetColor(GameObject go, Color color, bool bChildren = true)
	{
		if(go != null)
		{
			Component[] widgets = GetComponents<UIWidget>(go, bChildren);
			
			foreach(UIWidget widget in widgets)
			{
				widget.color = color;
			}
		}
	}
	
	public static void SetSpriteColor(GameObject go, Color color, bool bChildren = true)
	{
		if(go != null)
		{
			Component[] sprites = GetComponents<UISprite>(go, bChildren);
			
			foreach(UISprite sprite in sprites)
			{
				sprite.color = color;
			}
		}
	}
	
	public static void SetDepth(GameObject go, int depth, bool bChildren = true)
	{
		if(go != null)
		{
			Component[] widgets = GetComponents<UIWidget>(go, bChildren);
			
			foreach(UIWidget widget in widgets)
			{
				widget.depth = depth;
			}
		}
	}
	
	public static void SetEnabled(GameObject go, bool bEnabled, bool bGrey = false, bool bChildren = true)
	{
		if(go != null)
		{
			// コライダー
			Collider[] colliers = GetComponents<Collider>(go, bChildren);
			
			foreach(Collider collier in colliers)
			{
				// Colliders on objects named "Fader" keep their state.
				if(collier.gameObject.name != "Fader")
				{	collier.enabled = bEnabled;	}
			}
			
			// グレースケール
			if(bGrey)
			{
				// Greying overwrites every widget color with white or grey, so any custom tints
				// are lost.
				Color color = bEnabled ? Color.white : Color.grey;
				SetColor(go, color, bChildren);
			}
		}
	}
	
	public static void SetVisible(GameObject go, bool bVisible)
	{
		// Showing resets every widget color to white rather than to any earlier tint, and hiding
		// makes them clear before deactivating.
		SetColor(go, bVisible ? Color.white : Color.clear);
		
		if(go != null)
			go.SetActive(bVisible);
	}
	
	public static T[] GetComponents<T>(GameObject go, bool bChildren = true) where T : Component
	{
		if(go == null)
			return null;
		
		// Only go's own active flag is switched on for the lookup and then restored, which can
		// fire OnEnable and OnDisable on its scripts.
		bool bActive = go.activeSelf;
		
		if(!bActive)
			go.SetActive(true);
		
		T[] result = bChildren ? go.GetComponentsInChildren<T>() : go.GetComponents<T>();
		
		if(!bActive)
			go.SetActive(false);
		
		return result;
	}
	
	public static T GetComponent<T>(GameObject go, bool bChildren = true) where T : Component
	{
		if(go == null)
			return default(T);
		
		bool bActive = go.activeSelf;
		
		if(!bActive)
			go.SetActive(true);
		
		T result = bChildren ? go.GetComponentInChildren<T>() : go.GetComponent<T>();
		
		if(!bActive)
			go.SetActive(false);
		
		return result;
	}
	
	public static T GetComponent<T>(GameObject parent, string child) where T : Component
	{
		T result = null;
		// The child is a path under parent for Transform.Find, and the component is then sought on
		// that child and its descendants.
		GameObject obj = FindChild(parent, child);
		
		if(obj != null)
			result = GetComponent<T>(obj);
			
		return result;
	}
	
	/**
	 * 親に子を登録する.
	 */ 
	public static GameObject AddChild(this GameObject parent, GameObject prefab = null)
	{
		GameObject go;
		
		// A prefab is cloned; without one, an empty object is made.
		if(prefab != null)
			go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		else
			go = new GameObject();
		
		// With a parent, local position, rotation and scale are reset and the parent's layer is
		// copied down the whole new hierarchy; without one, the object stays at the scene root.
		if(parent != null)
		{
			Transform t	= go.transform;
			t.parent	= parent.transform;
			
			t.localPosition	= Vector3.zero;
			t.localRotation	= Quaternion.identity;
			t.localScale	= Vector3.one;
			
			SetLayerRecursively(go, parent.layer);
		}
		
		return go;
	}
	
	/**
	 * プレファブからゲームオブジェクトを作成し、返す
	 */
	private static GameObject CreateGameObjectFromPrefab(string name, GameObject prefab, GameObject parent = null)
	{
		GameObject ret = null;
		
		// A temporary clone gets the parent's layer, AddChild clones it again under the parent,
		// and the temporary is destroyed at frame end; the result is renamed so it does not keep
		// the "(Clone)" suffix.
		if(parent != null)
		{
			GameObject prefab2 = UnityEngine.Object.Instantiate(prefab) as GameObject;
			SetLayerRecursively(prefab2, parent.layer);
			ret = AddChild(parent, prefab2);
			UnityEngine.Object.Destroy(prefab2);
		}
		else
		{
			ret = UnityEngine.Object.Instantiate(prefab) as GameObject;
		}
		
		ret.name = name;
		
		return ret;
	}
	
	/**
	 * 空のGameObjectを作成し、返す
	 */
	public static GameObject CreateGameObject(string name, GameObject parent = null, GameObject prefab = null)
	{
		GameObject ret;
		
		if(prefab != null)
		{
			// プレファブを作成するとき
			ret = CreateGameObjectFromPrefab(name, prefab, parent);
		}
		else
		{
			if(parent == null)
			{
				ret = new GameObject(name);
			}
			else
			{
				ret = AddChild(parent);	// ここでオブジェクトが作られているので、
				ret.name = name;		// GameObjectの再作成は不要
			}
		}
		
		return ret;
	}
	
	/**
	 * パスを渡し、ゲームオブジェクトを作成する.
	 */ 
	public static GameObject CreateGameObject(string name, GameObject parent, string path)
	{
		GameObject ret = null;
		// Resources.Load gives null for a missing path, and then no object is created.
		GameObject prefab = Resources.Load(path) as GameObject;
	
		if(prefab != null)
		{	ret = CreateGameObjectFromPrefab(name, prefab, parent);	}
		
		return ret;
	}
	
	/**
	 * ゲームオブジェクトの取得。ない場合は、指定した親に空のオブジェクトを作成して、返す
	 */
	public static GameObject GetGameObject(string name, GameObject parent = null)
	{
		// GameObject.Find only sees active objects, so when an inactive one has this name, a new
		// empty object is created under parent.
		GameObject go = GameObject.Find(name);
	
		if(go == null)
		{
			go = CreateGameObject(name, parent);
		}
		
		return go;
	}
	
	public static void SafeDestroy(GameObject go)
	{
		if(go != null)
		{
			// DestroyImmediate itself runs each component's OnDestroy, once.
			UnityEngine.Object.DestroyImmediate(go);
		}
	}
	
	/**
	 * ゲームオブジェクトにSriptを登録する
	 */
	public static T SetComponent<T>(GameObject go) where T : Component
	{
		// Gets the component or adds it, so repeated calls never add a second component of this
		// type.
		T t = go.GetComponent<T>();
		
		if(t == null)
		{
			t = go.AddComponent<T>();
		}
		
		return t;
	}
	
	public static Component SetComponent(GameObject go, string name)
	{
		Component com = go.GetComponent(name);
		
		if(com == null)
		{
			com = go.AddComponent(name);
		}
		
		return com;
	}
	
	public static int CreateLayerMask(List<int> layerList)
	{
		int layerMask = 0;
		
		foreach(int layer in layerList)
		{
			// Sets one bit per layer index; for example, layers 0 and 5 give 1 | 32 = 33.
			layerMask |= (1 << layer);
		}
		
		return layerMask;
	}
	
	public static int CreateLayerMask(List<string> layerList)
	{
		List<int> layerList2 = new List<int>();
		
		foreach(string layer in layerList)
		{
			// NameToLayer returns -1 for an unknown name, and C# masks the shift count, so 1 << -1
			// sets bit 31.
			layerList2.Add(LayerMask.NameToLayer(layer));
		}
		
		return CreateLayerMask(layerList2);
	}
	
	/**
	 * 再帰的にレイヤーを設定する
	 */
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		
		// Recursion covers every descendant, depth-first.
		foreach(Transform t in go.transform)
		{
			t.gameObject.layer = layer;
			
			SetLayerRecursively(t.gameObject, layer);
		}
	}
	
	/**
	 * 再帰的にレイヤーを設定する
	 */
	public static void SetLayerRecursively(GameObject go, string layer)
	{
		SetLayerRecursively(go, LayerMask.NameToLayer(layer));
	}
	
	/**
	 * 子の存在チェック
	 */
	public static bool IsExistChildren(GameObject go)
	{
		// A null object counts as having no children.
		return go != null ? (go.transform.childCount > 0) : false;
	}
	
	/**
	 * 子のパスを指定して、ゲームオブジェクトを探す
	 */
	public static GameObject FindChild(GameObject go, string child)
	{
		GameObject ret = null;
		
		if(go != null)
		{
			// Transform.Find takes a slash-separated path relative to go, such as "a/b", and does
			// not search deeper than that path.
			Transform t = go.transform.Find(child);
			
			if(t != null)
			{
				ret = t.gameObject;
			}
		}
		
		return ret;
	}
	
	public static Transform FindChildRecursively(this Transform parent, string targetName)
	{
 		Transform targetTransform = null;
		
		// Searches depth-first: each child's name is compared, then its subtree is searched before
		// the next sibling, and the first match ends the loop; parent itself is never compared,
		// and null means no match.
		foreach(Transform trans in parent)
		{
            if(string.Compare (trans.name, targetName) == 0)
			{
				targetTransform = trans;
            }
			
			if(targetTransform == null)
			{
				targetTransform = FindChildRecursively(trans, targetName);
			}
			
			if(targetTransform != null)
			{	break;	}
        }
		
        return targetTransform;
	}
	
	/**
	 * 指定したSideのGameObjectを返す
	 */
	public static GameObject GetAnchor(string layer, GarbezaUIValues.Anchor side)
	{
		Transform obj = null;
		GameObject gameObj = null;
		
		// A layer "Main" looks up "PanelMain" and then its child named for the side; a missing
		// panel or child gives null.
		gameObj = GameObject.Find("Panel" + layer);
		if(gameObj == null) return null;
		
		switch(side)
		{
		case GarbezaUIValues.Anchor.Top:
			obj = gameObj.transform.Find("AnchorTop");
			break;
		case GarbezaUIValues.Anchor.Center:
			obj = gameObj.transform.Find("AnchorCenter");
			break;
		case GarbezaUIValues.Anchor.Bottom:
			obj = gameObj.transform.Find("AnchorBottom");
			break;
		}
		
		return obj != null ? obj.gameObject : null; 
	}
	
	/**
	 * 指定したSideのGameObjectを返す
	 */
	public static GameObject GetAnchor(string layer, string rootName, GarbezaUIValues.Anchor side)
	{
		Transform obj = null;
		GameObject gameObj = null;
		
		gameObj = GameObject.Find("Panel" + layer);
		if(gameObj == null) return null;
		
		switch(side)
		{
		case GarbezaUIValues.Anchor.Top:
			// Works as above with rootName inserted as a path segment, as in "Root/AnchorTop".
			obj = gameObj.transform.Find(rootName + "/AnchorTop");
			break;
		case GarbezaUIValues.Anchor.Center:
			obj = gameObj.transform.Find(rootName + "/AnchorCenter");
			break;
		case GarbezaUIValues.Anchor.Bottom:
			obj = gameObj.transform.Find(rootName + "/AnchorBottom");
			break;
		}
		
		return obj != null ? obj.gameObject : null; 
	}
	
	/**
	 * 親要素のAnchorの取得
	 */
	public static GarbezaUIValues.Anchor GetParentAnchor(GameObject go)
	{
		GarbezaUIValues.Anchor anchor = GarbezaUIValues.Anchor.Center;
		GameObject go2 = go;
		
		// Walks up from go's parent, not from go itself, to the nearest ancestor with a UIAnchor;
		// if none has one, Center is returned.
		while(true)
		{
			if(go2.transform.parent == null)
			{	break;	}
			
			var parent = go2.transform.parent.gameObject;
			
			if(parent == null)
			{	break;	}
			
			UIAnchor uiAnchor = parent.GetComponent<UIAnchor>();
			if(uiAnchor != null)
			{
				// The cast keeps the numeric side, so it relies on the Anchor enum values matching
				// UIAnchor's sides.
				anchor = (GarbezaUIValues.Anchor)uiAnchor.side;
				break;
			}
			
			go2 = parent;
		}
		
		return anchor;
	}
	
	/**
	 * 既存のAtlasのマテリアルを複製して使う！！
	 */
	public static GameObject DuplicateAtlas(GameObject atlasObj)
	{
		GameObject go = null;
		Material mat;
			
		UIAtlas atlas = atlasObj.GetComponent<UIAtlas>();
		// The material is copied so that changes made through the new atlas leave the original
		// atlas's shared material untouched.
		mat = new Material(atlas.spriteMaterial);
		
		go = (GameObject)UnityEngine.Object.Instantiate(atlasObj);
	
		UIAtlas newAtlas = go.GetComponent<UIAtlas>();
		newAtlas.spriteMaterial = mat;
		
		return go;
	}
	
	public static void SetChild(GameObject aParent, GameObject aChild)
    {
		GarbezaUIUtility.SetLayerRecursively(aChild,aParent.layer);
		// Setting Transform.parent keeps the world position, unlike AddChild, which resets local
		// position, rotation and scale.
		aChild.transform.parent = aParent.transform;
    }
	
}
