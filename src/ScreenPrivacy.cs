/*
 * Shows a terms text window as soon as the screen initializes, and moves to the help screen when
 * its close button is tapped. FuncInitialize first builds the NewsWindow2 and TapBlocker prefabs
 * and registers the screen's scene-attached parts roots in one name-keyed dictionary. It then
 * points the global menu at DestroyUIPrefabInstance and finally fills and opens the window. While
 * the window is open the tap blocker is shown and every global menu button is hidden. Tapping
 * close reverses both and passes DestroyUIPrefabInstance to the screen change as the teardown.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ScreenPrivacy : ScreenControllerBase
{
	public enum PrefabName
	{
		NewsWindow2,
		TapBlocker,
	}
		
	/// <summary>
	/// Holds both created prefabs and scene-attached parts roots. Lookups use enum ToString(), so
	/// keys must equal enum names. Add throws if a scene entry shares a created prefab's name.
	/// </summary>
	Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	private const string SCREEN_NAME = "ScreenPrivacy";

	private TextScroller scroller;

	public enum AttachedPrefabName
	{
		HomeBg,
	}

	public ScreenPrivacy ()
	{
	}

	/// <summary>
	/// Uses Add, so a second call without DestroyUIPrefabInstance in between throws on the
	/// duplicate key.
	/// </summary>
	public void SetPrefabInitParams()
	{
		PartsRootInitInfo.Add (PrefabName.NewsWindow2, new Dictionary<string, float>()
		{
			{"depth", 1.00f}
		});
		PartsRootInitInfo.Add (PrefabName.TapBlocker, new Dictionary<string, float>()
		{
			{"depth", 1.00f}
		});
	}

	/// <summary>
	/// The order matters: ShowTermsWindow finds nothing if the prefabs and parts roots are not
	/// registered first, and then no window or blocker appears.
	/// </summary>
	public override bool FuncInitialize ()
	{

		CreateUIPrefabInstance ();
		SetScreenAttachedPrefabsPartsRoot ();
		SetGlobalMenuDelegate ();
		ShowTermsWindow ();

		return true;
	}

	private void ShowTermsWindow()
	{
		string prefabName;

		prefabName = PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			PartsRootDictionary [prefabName].SetActive (true);
			PartsRootDictionary [prefabName].SetChildTextId ("titleText", "lbl_btn_0033");

			// The scroller is searched from the object two transform levels above the window's
			// parts root, not from the parts root itself.
			scroller = PartsRootDictionary [prefabName].transform.parent.parent.gameObject.	GetComponentInChildren<TextScroller> ();
			if (scroller != null)
			{
				// Existing labels are cleared first, so showing the window again does not stack
				// the text twice.
				scroller.DestroyObjects();
				// The "[000000]" colour tag draws the two joined system texts in black. The label
				// is 500 wide with ResizeHeight, so long text grows downward instead of being cut
				// off.
				GameObject iconObject = CreateLabelObject ("body_1", "\n[000000]" + Toolbox.SystemText.Get ("sys_msg_0039") + Toolbox.SystemText.Get ("sys_msg_0039_2") + "\n", Color.white, scroller.GetFont(), 26, NGUIText.Alignment.Left, UILabel.Overflow.ResizeHeight, 500);
				scroller.AddObject (iconObject, iconObject.GetComponent<UILabel> (), 0, 0);
				scroller.Reset ();
				// Applied after the scroller is reset, this shifts the label 10 units left.
				iconObject.transform.localPosition += new Vector3 (-10, 0, 0);
			}

			GarbezaUICommonButton button = PartsRootDictionary [prefabName].GetButtonComponent ("ButtonClose");
			if (button != null) {
				button.OnTapDelegate = TappedOKButton;
			}
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("ButtonPrev", false);
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("ButtonNext", false);

			EnableTapBlocker (true);
		}
	}

	/// <summary>
	/// The keys are copied to an array before the loop, and PartsRootDictionary is passed as the
	/// destination for the created instances.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		foreach (var key in keys)
		{
			var name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(name, PartsRootInitInfo[key], PartsRootDictionary, false);
		}
	}

	/// <summary>
	/// Destroys every registered root, the scene-attached ones included. Fresh dictionaries let a
	/// later CreateUIPrefabInstance add the same keys again.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		foreach (var kv in PartsRootDictionary)
		{
			kv.Value.DestroyUIObject();
		}
		
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}


	/// <summary>
	/// Looks for "ScreenPrivacy_screen". Each config entry is searched recursively for a
	/// "PartsRoot" child, and that child's manager is initialised and stored under the entry key.
	/// Any missing object, config, child or component is skipped silently.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject screenObject = GameObject.Find(SCREEN_NAME + "_screen");
		if(screenObject != null)
		{
			GarbezaSceneConfig config = screenObject.GetComponent<GarbezaSceneConfig>();
			if(config != null)
			{
				foreach(var list in config.objLists)
				{
					Transform findParentTransform = GarbezaUIUtility.FindChildRecursively(list.Value.transform, "PartsRoot");
					if(findParentTransform != null)
					{
						MirabexUIPartsRootManager partsRoot = findParentTransform.GetComponent<MirabexUIPartsRootManager>();
						if(partsRoot != null)
						{
							partsRoot.StartUpInit(true);
							PartsRootDictionary.Add(list.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			// A tap on the global menu tears down this screen's UI before it is left.
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	/// <summary>
	/// OKボタンを押す
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public void TappedOKButton (GameObject gameObject)
	{
		EnableTapBlocker (false);
		Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, false, true);
		
	}

	/// <summary>
	/// The label is parented to this screen's object. Width is set before the text so wrapping uses
	/// it, the top pivot makes height growth go downward, and render queue 210 is forced.
	/// </summary>
	private GameObject CreateLabelObject(string name, string content, Color color, Font font, int size, NGUIText.Alignment alignment, UILabel.Overflow overflow, int labelWidth)
	{
		GameObject newLabel = GarbezaUIParts.CreateLabel(this.gameObject);
		newLabel.name = name;

		var newLabelText = newLabel.GetComponent<GarbezaUIText>();
		newLabelText.TextColor = color;
		newLabelText.TruetypeFont = font;
		newLabelText.Size = size;
		newLabelText.Alignment = alignment;
		newLabelText.Overflow = overflow;
		
		newLabelText.Label.width = labelWidth;
		newLabelText.Text = content;
		newLabelText.Label.pivot = UIWidget.Pivot.Top;
		newLabelText.Label.MakePixelPerfect ();

		GarbezaUIParts parts = newLabel.GetComponent<GarbezaUIParts>();
		parts.UseSpecialRenderQueue = true;
		parts.SpecialRenderQueue = 210;

		return newLabel;
	}

	/// <summary>
	/// True shows the blocker and hides all global menu buttons, and false does the reverse. The
	/// menu part runs even when the blocker prefab is absent.
	/// </summary>
	private void EnableTapBlocker(bool value)
	{
		string prefabName;
		
		prefabName = PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey (prefabName)) 
		{
			PartsRootDictionary [prefabName].SetActive (value);
		}

		//上部メニューのButton全て消す
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null) {
			factory.SetButtonActive(!value);
		}
	}

}
