/*
 * Holds a static instance that passes parameters between a main scene object and a UI object.
 * Callers store int, bool, string or object arrays with the Set*Param methods. SendGetRequest then
 * calls the method named by receiveFunctionName on chosen targets through Unity SendMessage,
 * passing flags for the arrays that are non-null, and receivers read them back with Get*Param.
 * While AutoFlush is true, each Get*Param clears its array after returning it, and LockSetData
 * makes the setters refuse new data. postTarget lists the message receivers, and
 * SetMainSceneObject and SetUiObject keep it in step with the mainScene and ui fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GarbezaUIMessenger : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened component becomes Instance.
    /// </summary>
    private static GarbezaUIMessenger instance_ = null;
    public static GarbezaUIMessenger Instance
    {
        get
        {
            return instance_;
        }
    }

    /// <summary>
    /// Set in Start; Initialized also needs a live Instance to report true.
    /// </summary>
    public static bool m_initialized = false;
    public static bool Initialized
    {
        get
        {
            return (Instance == null) ? false : (m_initialized == true);
        }
    }

    public GameObject mainScene = null;
    public GameObject ui = null;

	/// <summary>
	/// While true, each Get*Param returns its array and then nulls it, so a stored value can be
	/// read once.
	/// </summary>
	private bool autoFlushParam = true;
	/// <summary>
	/// Method name invoked on receivers by every SendGetRequest overload.
	/// </summary>
	private string receiveFunctionName = "OnCocoonUIMessengerGetRequest";

  public List<GameObject> postTarget;

	int[] intList = null;
	bool[] boolList = null;
	string[] stringList = null;
	UnityEngine.Object[] objectList = null;
	/// <summary>
	/// While true, every Set*Param returns false and leaves the stored array unchanged.
	/// </summary>
	bool lockSetData = false;

    void Awake()
    {
        instance_ = this;
        // Clears the int, bool and string lists; objectList is not part of this flag set.
        FlushParam(GarbezaUIValue.INT_LIST|GarbezaUIValue.BOOL_LIST|GarbezaUIValue.STRING_LIST);

        // postTarget is created here, so the target methods need Awake to have run first.
        postTarget = new List<GameObject>();
        postTarget.Clear();
    }

    void Start()
    {
        m_initialized = true;
    }

    void Update()
    {
    }

    void OnDestroy()
    {
		FlushParam(GarbezaUIValue.INT_LIST|GarbezaUIValue.BOOL_LIST|GarbezaUIValue.STRING_LIST);
        postTarget.Clear();
    }

	/// <summary>
	/// Each flag clears its own list. The default clears int, bool and object but not string. Only
	/// the exact value INT_LIST|BOOL_LIST|STRING_LIST, as passed by Awake and OnDestroy, also turns
	/// AutoFlush back on and unlocks setting. For example, passing all four flags clears every list
	/// but leaves the lock as it was, because the value is not equal.
	/// </summary>
	public void FlushParam(GarbezaUIValue valueTarget = GarbezaUIValue.INT_LIST|GarbezaUIValue.BOOL_LIST|GarbezaUIValue.OBJECT_LIST)
	{
		if((valueTarget & GarbezaUIValue.INT_LIST) == GarbezaUIValue.INT_LIST)
		{
			intList = null;
		}
		if((valueTarget & GarbezaUIValue.BOOL_LIST) == GarbezaUIValue.BOOL_LIST)
		{
			boolList = null;
		}
		if((valueTarget & GarbezaUIValue.STRING_LIST) == GarbezaUIValue.STRING_LIST)
		{
			stringList = null;
		}
		if((valueTarget & GarbezaUIValue.OBJECT_LIST) == GarbezaUIValue.OBJECT_LIST)
		{
			objectList = null;
		}

		if(valueTarget == (GarbezaUIValue.INT_LIST|GarbezaUIValue.BOOL_LIST|GarbezaUIValue.STRING_LIST))
		{
			autoFlushParam = true;
			lockSetData = false;
		}
	}

	public bool AutoFlush
	{
		get{return autoFlushParam;}
		set{autoFlushParam = value;}
	}

	public void SetMainSceneObject(GameObject mainSceneObj)
	{
		// The old object leaves postTarget before the field changes. Passing the same object skips
		// removal, and SetPostTargetObject ignores the repeat.
		if(mainScene != mainSceneObj)
		{
			RemovePostTargetObject(mainScene);
		}
		mainScene = mainSceneObj;
		SetPostTargetObject(mainScene);
	}

	public void SetUiObject(GameObject uiObj)
	{
		if(ui != uiObj)
		{
			RemovePostTargetObject(ui);
		}
		ui = uiObj;
		SetPostTargetObject(uiObj);
	}

	/// <summary>
	/// Linear search keeps postTarget free of duplicates; an object already present is left where
	/// it is.
	/// </summary>
	public void SetPostTargetObject(GameObject addObject)
	{
        foreach (GameObject target in postTarget)
        {
            if (target == addObject)
            {
                return;
            }
        }

        postTarget.Add(addObject);
	}

	/// <summary>
	/// Each flag bit removes its object from postTarget and clears the matching field
	/// independently.
	/// </summary>
	public void RemovePostTarget(GarbezaUIMessageTarget target)
	{
		if((target & GarbezaUIMessageTarget.MAINSCENE) == GarbezaUIMessageTarget.MAINSCENE)
		{
			RemovePostTargetObject(mainScene);
			mainScene = null;
		}

		if((target & GarbezaUIMessageTarget.UI) == GarbezaUIMessageTarget.UI)
		{
			RemovePostTargetObject(ui);
			ui = null;
		}
	}

	public void RemovePostTargetObject(GameObject removeObject)
	{
        // List.Remove drops the first matching entry and does nothing when the object is absent.
        postTarget.Remove(removeObject);
	}

	public void RemovePostTargetObjectAll()
	{
		mainScene = null;
		ui = null;

        postTarget.Clear();
	}


	public bool IsLockedSetData
	{
		get {return lockSetData;}
	}

	public void LockSetData()
	{
		lockSetData = true;
	}

	public void UnlockSetData()
	{
		lockSetData = false;
	}

	public bool SetIntParam(int[] values)
	{
		if(IsLockedSetData)
		{
			return(false);
		}

		intList = values;

		return(true);
	}

	public int[] GetIntParam()
	{
		// Returns the stored array reference; with AutoFlush on, a second call returns null until
		// SetIntParam runs again.
		int[] ret = intList;
		if(AutoFlush)
		{
			intList = null;
		}

		return(ret);
	}

	public bool SetBoolParam(bool[] values)
	{
		if(IsLockedSetData)
		{
			return(false);
		}

		boolList = values;

		return(true);
	}

	public bool[] GetBoolParam()
	{
		bool[] ret = boolList;
		if(AutoFlush)
		{
			boolList = null;
		}

		return(ret);
	}

	public bool SetStringParam(string[] values)
	{
		if(IsLockedSetData)
		{
			return(false);
		}

		stringList = values;

		return(true);
	}

	public string[] GetStringParam()
	{
		string[] ret = stringList;
		if(AutoFlush)
		{
			stringList = null;
		}

		return(ret);
	}

	public bool SetObjectParam(UnityEngine.Object[] values)
	{
		if(IsLockedSetData)
		{
			return(false);
		}

		objectList = values;

		return(true);
	}

	public UnityEngine.Object[] GetObjectParam()
	{
		UnityEngine.Object[] ret = objectList;
		if(AutoFlush)
		{
			objectList = null;
		}

		return(ret);
	}

	/// <summary>
	/// Builds flags from the non-null lists, so an empty array still counts. For example, only
	/// intList and stringList set gives INT_LIST|STRING_LIST.
	/// </summary>
	GarbezaUIValue GetUsedValue()
	{
		GarbezaUIValue ret = GarbezaUIValue.NONE;

		if(intList != null)
		{
			ret |= GarbezaUIValue.INT_LIST;
		}
		if(boolList != null)
		{
			ret |= GarbezaUIValue.BOOL_LIST;
		}
		if(stringList != null)
		{
			ret |= GarbezaUIValue.STRING_LIST;
		}
		if(objectList != null)
		{
			ret |= GarbezaUIValue.OBJECT_LIST;
		}

		return(ret);
	}

	public void SendGetRequest(GarbezaUIMessageTarget target)
	{
		// Flags are computed once before any send, so the main scene and ui receive the same
		// value. The main scene is messaged first.
		GarbezaUIValue usedValue = GetUsedValue();

		if((target & GarbezaUIMessageTarget.MAINSCENE) == GarbezaUIMessageTarget.MAINSCENE)
		{
			if(mainScene != null)
			{
				// Unity SendMessage with default options logs an error when the receiver has no
				// method of that name.
				mainScene.SendMessage(receiveFunctionName, usedValue);
			}
		}

		if((target & GarbezaUIMessageTarget.UI) == GarbezaUIMessageTarget.UI)
		{
			if(ui != null)
			{
				ui.SendMessage(receiveFunctionName, usedValue);
			}
		}
	}

	/// <summary>
	/// Messages only objects that appear both in targets and in postTarget. Each targets entry
	/// messages at most one match, so an object listed twice in targets is messaged twice.
	/// </summary>
	public void SendGetRequest(GameObject[] targets)
	{
		GarbezaUIValue usedValue = GetUsedValue();

		foreach (GameObject t in targets)
		{
            foreach (GameObject target in postTarget)
            {
				// Skips entries that are null or whose Unity object has been destroyed, because
				// Unity's == treats destroyed objects as null.
				if(target == null)
				{
					continue;
				}

				if(t == target)
				{
					target.SendMessage(receiveFunctionName, usedValue);
					break;
				}
            }
		}
	}

	public void SendGetRequest(string[] targets)
	{
		GarbezaUIValue usedValue = GetUsedValue();

		foreach (string t in targets)
		{
            foreach (GameObject target in postTarget)
            {
				if(target == null)
				{
					continue;
				}

				// Matches by GameObject name with culture-sensitive string.CompareTo, and the
				// first postTarget entry with that name receives the message. A null string in
				// targets throws when CompareTo is called on it.
				if(t.CompareTo(target.name) == 0)
				{
					target.SendMessage(receiveFunctionName, usedValue);
					break;
				}
            }
		}
	}

    /// <summary>
    /// Forwards a tap received by this object to the main scene.
    /// </summary>
    void OnTap()
    {
        if (mainScene != null)
        {
            mainScene.SendMessage("OnTap");
        }
    }

    /// <summary>
    /// Forwards a tap to the main scene with the tapped object's name as the argument.
    /// </summary>
    void OnTap(string objectName)
    {
        if (mainScene != null)
        {
            mainScene.SendMessage("OnTap", objectName);
        }
    }

    void OnTapUICommonTestButton()
    {
        if (mainScene != null)
        {
            mainScene.SendMessage("******************* OnTapUICommonTestButton *******************");
        }
    }
}
