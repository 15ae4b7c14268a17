/*
 * Tracks which kind of resource the viewer previews, starting as Character. On a popup selection
 * it maps the chosen text to that type, removes the weapon and has the bundle loader set up for
 * the new type.
 */
using UnityEngine;
using System;

// プレビューするリソースのタイプ
public class ModelViewerModelTypeEvent : MonoBehaviour
{
	public enum nModelType
	{
		Character,
		Head,
		Stage,
		Other,
		Num,
	};

	public nModelType mModelType{get; private set;}

	// Use this for initialization
	void Start ()
	{
		mModelType = nModelType.Character;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	//外部から選択された時にこのメソッドを呼ぶ
	public void SetCurrentSelection()
	{
		if (UIPopupList.current != null)
		{
			// Localized popups are translated before matching, so the switch compares display
			// text.
			string str = UIPopupList.current.isLocalized ?
				Localization.Get(UIPopupList.current.value) :
					UIPopupList.current.value;
			
			SelectionCallBack(str);
		}
	}

	//EventDelegateから呼ぶ
	public void SelectionCallBack(string str)
	{
		switch (str) {
		case "Character":
			mModelType = nModelType.Character;
			break;
		case "Head":
			mModelType = nModelType.Head;
			break;
		case "Stage":
			mModelType = nModelType.Stage;
			break;
		case "Other":
			mModelType = nModelType.Other;
			break;
		// Unknown text, including Num, asserts and returns before any weapon removal or loader
		// setup.
		default:
			DebugUtility.Assert(false, "Model Type Selection Err");
			return;
		}


		ModelViewerUtil.DeleteWeapon();
		
		GameObject go = GameObject.Find("ModelViewerBundleLoader(Clone)");
		if ( go == null )
			return;

		ModelViewerBundleLoader component = go.GetComponent<ModelViewerBundleLoader>();

		component.SetUp(mModelType);
	}
}
