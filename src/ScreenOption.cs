/*
 * Builds an options menu screen by instantiating list-row prefabs and collecting the scene's
 * PartsRoot managers into one shared dictionary. It then wires the title bar and global menu, and
 * finally lays out and labels the rows. Every later step looks up entries in PartsRootDictionary,
 * so the order in FuncInitialize matters. Row taps, the back button and global menu taps all lead
 * to DestroyUIPrefabInstance, which tears down every registered root and resets both dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenOption : ScreenControllerBase
{
	public const float TEST_LIST_START_POSITION = 200;
	public const float TEST_LIST_END_POSITION = -200;
	/// <summary>
	/// Vertical distance between consecutive menu rows.
	/// </summary>
	public const float TEST_LIST_OFFSET = 140;

	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle
	}

	public enum PrefabName
	{
		ShopTopList
	}

	private MirabexCommonMessageBox shopBox;

	// PartsRoot関連
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	private readonly string SCREEN_NAME = "ScreenOption_screen";
	private List<string> menuNameList = new List<string>();
	private List<string> menuLinkList = new List<string>();
	private readonly int MENU_NUM = 1;

	public ScreenOption()
	{
	}

	public void SetPrefabInitParams()
	{
		// ShowMenu looks up rows by the keys ShopTopList_1 through ShopTopList_MENU_NUM, so the
		// instance count here must match MENU_NUM.
		PartsRootInitInfo.Add(PrefabName.ShopTopList, new Dictionary<string, float>(){{"num", MENU_NUM}});
	}

	public override bool FuncInitialize()
	{
		// Prefab rows and scene roots must be registered before the title-bar setters and ShowMenu
		// look up their keys. MakeMenuNameList must fill menuNameList before ShowMenu indexes it.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuBackButton();
		SetTopMenuButtonText();
		SetTopMenuSwitchButtonVisible();
		MakeMenuNameList();
		ShowMenu();
		return true;
	}

	private void MakeMenuNameList()
	{
		// Row i takes its label from menuNameList[i - 1].
		this.menuNameList.Add(Toolbox.SystemText.Get("screen_option01"));
		this.menuNameList.Reverse();
		
		this.menuLinkList.Add("GoSoundOption");
		this.menuLinkList.Reverse();
	}

	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject screenGo = GameObject.Find(SCREEN_NAME);
		if(screenGo!=null)
		{
			GarbezaSceneConfig conf = screenGo.GetComponent<GarbezaSceneConfig>();
			if(conf != null)
			{
				// Each objLists key becomes a dictionary key. A key already added by
				// CreateUIPrefabInstance makes Dictionary.Add throw ArgumentException.
				foreach(KeyValuePair<string, GameObject> gos in conf.objLists)
				{
					Transform partsRoot = GarbezaUIUtility.FindChildRecursively( gos.Value.transform, "PartsRoot" );
					if( partsRoot!=null)
					{
						MirabexUIPartsRootManager root = partsRoot.GetComponent<MirabexUIPartsRootManager>();
						if( root!=null)
						{
							root.StartUpInit(true);
							PartsRootDictionary.Add(gos.Key, root);
						}
					}
				}
			}
		}
	}

	public void ShowMenu()
	{
		for (int i = MENU_NUM; 1 <= i; --i)
		{
			string key = PrefabName.ShopTopList + "_" + i.ToString();

			if (PartsRootDictionary.ContainsKey(key))
			{
				// Row i lands at y = 200 - 140 * (MENU_NUM - i), so the highest index sits on top.
				// With MENU_NUM 3, rows 3, 2 and 1 land at 200, 60 and -80.
				PartsRootDictionary[key].transform.localPosition =
					new Vector2(0, TEST_LIST_START_POSITION - (TEST_LIST_OFFSET * (MENU_NUM - 1 - (i - 1))));
				PartsRootDictionary[key].SetChildText("UILabel", menuNameList[i - 1]);
				PartsRootDictionary[key].SetActiveSpecifiedObject("badge", false);

				GarbezaUICommonButton btn = PartsRootDictionary[key].GetButtonComponent("ListBoard");
				if (btn != null)
				{
					btn.OnTapDelegate = TappedListButton;
				}
			}
		}

		// Unlike the first loop, this loop does no ContainsKey check. Every row key must exist, or
		// the indexer throws KeyNotFoundException.
		for (int i = MENU_NUM; 1 <= i; --i)
		{
			string key = PrefabName.ShopTopList + "_" + i.ToString();
			PartsRootDictionary[key].SetActive(true);
		}
	}

	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			// A tap on any global menu button tears down this screen's UI objects.
			factory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory factory = GlobalMenuFactory.instance;
		if (factory != null)
		{
			factory.SetSlideMenuTextId("other_scroll_05");
		}
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		
		PrefabName[] prefabNames = PartsRootInitInfo.Keys.ToArray();
		foreach(PrefabName prefabName in prefabNames)
		{
			string key = prefabName.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(key, PartsRootInitInfo[prefabName], PartsRootDictionary, false);
		}

		shopBox = null;
	}

	public void DestroyUIPrefabInstance()
	{
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> root in PartsRootDictionary)
		{
			root.Value.DestroyUIObject();
		}
		// Unity's bool conversion is false for both null and destroyed objects.
		if (shopBox)
		{
			GameObject.Destroy(shopBox.gameObject);
		}

		// Fresh dictionaries let a later FuncInitialize start empty. Otherwise SetPrefabInitParams
		// would add a duplicate key and throw.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	private void TappedListButton(GameObject goObj)
	{
		// The teardown method is passed as a callback to run during the screen change.
		Toolbox.UIManager.SetNextScreen("ScreenSoundOption", DestroyUIPrefabInstance, null, false, true);
	}

#region screenoption_top

	public void SetTopMenuBackButton()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton btn = PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (btn != null)
			{
				btn.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, false, true);
	}

	public void SetTopMenuButtonText()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetChildTextId("TitleText", "screen_option_title01");
		}
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();

		if (PartsRootDictionary.ContainsKey(key))
		{
			// Hides the title bar's system button and its background on this screen.
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

#endregion

}
