// Stand-in for NGUI: UITextList, a list of text lines shown, in the order added, in the label on its object.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	List<string> mLines = new List<string>();

	public void Add(string text)
	{
		mLines.Add(text ?? "");
		Show();
	}

	public void Clear()
	{
		mLines.Clear();
		Show();
	}

	void Show()
	{
		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null) label.text = string.Join("\n", mLines.ToArray());
	}
}
