// Stand-in for NGUI: NGUITools, helpers for building the UI from code.
using UnityEngine;

public static class NGUITools
{
	// A new child of go (same layer, local transform reset) holding a widget of type T, drawn
	// above every widget already under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			depth = Mathf.Max(depth, w.depth + 1);

		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;

		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}
}
