/*
 * Holds the object arrays of one loaded model and its optional weapon, and hands out entries by
 * index after filtering them. SetModelObject stores both arrays and sends "Reset" to the
 * "LoadmodelInterface(Clone)" object so it can read them again. GetModelObject returns only root
 * GameObjects that have children and no "model" in their name. GetWeponModelObject applies only
 * the type and name tests, and GetTextureObject finds a Texture2D by exact name.
 */
using UnityEngine;

public class ModelResource : MonoBehaviour {
	Object[] mModelResource;
    Object[] mWeaponResource;

	void Awake()
	{
	}
	
	void Start () {
	}
	
	void Update () {
	}
	//!---------------------------------------------------
	//! モデルのリソースファイルを設置
	//!----------------------------------------------------
    public void SetModelObject(Object[] Obj, Object[] weapon)
    {
        mModelResource = Obj;
        mWeaponResource = weapon;
        // The interface object is found by name after both arrays are stored, so its Reset handler
        // sees the new data.
        GameObject loader = GameObject.Find("LoadmodelInterface(Clone)");
        if (loader)
        {
            loader.SendMessage("Reset");
        }
    }
	//!---------------------------------------------------
	//! 読み込むモデルを探す
	//!----------------------------------------------------
    public Object GetModelObject(int index)
	{
            // An index at or past the array length triggers the debug assert and returns null.
            if (index >= GetModelObjectNum())
            {
                DebugUtility.Assert(false, "index Over");
                return null;
            }
    if (!(mModelResource[ index ] is GameObject))
            {
                return null;
            }
            
        GameObject DelObject = mModelResource[index] as GameObject;
        if (DelObject == null)
        {
            return null;
        }
        if (DelObject.transform.childCount <= 0)
        {
            return null;
        }
        // Only top-level objects qualify, so an object that has a parent is skipped.
        if (DelObject.transform.parent != null)
        {
            return null;
        }
		
		GameObject work =  mModelResource[ index ] as GameObject;
		string name = work.name;
		// The test is case-sensitive. For example, "body_model" returns null while "BodyModel" is
		// returned.
		if( name.IndexOf( "model" ) < 0 )
		{
			return mModelResource[ index ];
		}

		return null;
	}

	public int GetModelObjectNum()
    {
        return mModelResource.Length;
    }
    public Object GetWeponModelObject(int index)
    {
        // Bundles built without a weapon pass null, which yields a count of 0 and a null result
        // here.
        if (GetWeaponModelObjectNum() == 0) return null;
        if (index >= GetWeaponModelObjectNum())
        {
            DebugUtility.Assert(false, "index Over");
            return null;
        }
    if (!(mWeaponResource[ index ] is GameObject))
    {
        return null;
    }
    GameObject work = mWeaponResource[index] as GameObject;
    string name = work.name;
    if (name.IndexOf("model") < 0)
    {
        return mWeaponResource[index];
    }

		return null;
	}
	//!---------------------------------------------------
	//! 武器のモデル数を数える
	//!----------------------------------------------------
	public int GetWeaponModelObjectNum()
	{
        if (mWeaponResource == null) return 0;

		return mWeaponResource.Length;
	}
	
	/// <summary>
	/// Returns the first Texture2D in the model array whose name equals the argument exactly, or
	/// null if there is none.
	/// </summary>
	public Object GetTextureObject( string name )
	{
		if( mModelResource == null )
			DebugUtility.Assert( false , " mModelResource is Null " );
		
		Object Texture = null;

		foreach( Object work in mModelResource )
		{
			if( work is Texture2D )
			{
				Texture2D texture = work as Texture2D;
				if( name == texture.name )
				{
					Texture = texture;
					break;
				}
			}
		}
		return Texture;
	}
}
