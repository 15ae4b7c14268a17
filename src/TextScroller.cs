using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks labels and sprites from top to bottom inside a message window, for texts longer than the
/// window. The scroll bar shows only when the stacked contents are taller than the window.
/// </summary>
public class TextScroller : MonoBehaviour
{
	public GameObject scrollBar;
	public MirabexUIPartsRootManager standardPartsRoot;
	public UISprite standardSprite;		// 表示領域
	public GarbezaUIText standardText;	// フォントの参照元

	private GameObject contents;
	private List<GameObject> objects = new List<GameObject>();
	private float contentsHeight;

	/// <summary>
	/// The font of the window's own text, for the labels that callers stack here.
	/// </summary>
	public Font GetFont()
	{
		return (standardText != null) ? standardText.TruetypeFont : null;
	}

	public void AddObject(GameObject obj, UIWidget widget)
	{
		AddObject(obj, widget, 0.0f, 0.0f);
	}

	/// <summary>
	/// Puts the object below those added before, moved by x and lowered by y from there.
	/// </summary>
	public void AddObject(GameObject obj, UIWidget widget, float x, float y)
	{
		if (contents == null) {
			contents = new GameObject("Contents");
			contents.transform.parent = transform;
			contents.transform.localPosition = Vector3.zero;
			contents.transform.localScale = Vector3.one;
		}

		obj.transform.parent = contents.transform;
		obj.transform.localPosition = new Vector3(x, ViewTop() - contentsHeight - y, obj.transform.localPosition.z);
		contentsHeight += y + ((widget != null) ? widget.height : 0);
		objects.Add(obj);
	}

	public void DestroyObjects()
	{
		foreach (GameObject obj in objects) {
			if (obj != null) {
				Destroy(obj);
			}
		}
		objects.Clear();
		contentsHeight = 0.0f;
	}

	/// <summary>
	/// Scrolls back to the top.
	/// </summary>
	public void Reset()
	{
		if (contents != null) {
			contents.transform.localPosition = Vector3.zero;
		}
		if (scrollBar != null) {
			scrollBar.SetActive(contentsHeight > ViewHeight());
		}
	}

	private float ViewHeight()
	{
		return (standardSprite != null) ? standardSprite.height : 0.0f;
	}

	private float ViewTop()
	{
		return (standardSprite != null) ? standardSprite.transform.localPosition.y + ViewHeight() * 0.5f : 0.0f;
	}
}
