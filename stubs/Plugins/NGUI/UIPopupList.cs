// Stand-in for NGUI: UIPopupList, a list of choices with the chosen one; choosing runs onChange, and so does its start, which
// chooses the selection it was given or else the first item.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	// The list whose onChange calls are running.
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isLocalized = false;
	[SerializeField] string mSelectedItem;

	void Start()
	{
		string start = string.IsNullOrEmpty(mSelectedItem) ? (items.Count > 0 ? items[0] : null) : mSelectedItem;
		mSelectedItem = null;
		value = start;
	}

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value == null) return;
			UIPopupList before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}
