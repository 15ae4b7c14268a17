// Stand-in for NGUI: UIInput, a text field; it keeps its value (checked against its limit and
// validation), shows it in its label, runs onChange when the value changes and onSubmit when it is
// submitted. Nothing reads a keyboard: the host sets value and calls Submit as a user would.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation { None, Integer }

	// The field that has the focus.
	static UIInput selection;

	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] UILabel mLabel;
	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public UILabel label
	{
		get { if (mLabel == null) mLabel = GetComponentInChildren<UILabel>(); return mLabel; }
		set { mLabel = value; }
	}

	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

	public string value
	{
		get { return mValue; }
		set
		{
			string v = Validate(value ?? "");
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set { if (value != isSelected) OnSelect(value); }
	}

	// Takes the focus from whichever field has it.
	public static void DisableInput()
	{
		if (selection != null) selection.OnSelect(false);
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			if (selection != null && selection != this) selection.OnSelect(false);
			selection = this;
		}
		else if (selection == this) selection = null;
		UpdateLabel();
	}

	// Runs the submit calls, as pressing return in the field does.
	public void Submit()
	{
		if (isActiveAndEnabled) EventDelegate.Execute(onSubmit);
	}

	string Validate(string text)
	{
		if (validation == Validation.Integer)
		{
			var sb = new StringBuilder();
			foreach (char c in text)
				if ((c >= '0' && c <= '9') || (c == '-' && sb.Length == 0)) sb.Append(c);
			text = sb.ToString();
		}
		if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		return text;
	}

	void UpdateLabel()
	{
		UILabel l = label;
		if (l != null) l.text = mValue.Length == 0 && !isSelected ? mDefaultText : mValue;
	}
}
