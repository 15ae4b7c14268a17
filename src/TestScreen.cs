/*
 * Debug screen controllers that lead into each other through SetNextScreen. They cover font
 * samples, a prefab and SpriteStudio card test, a generated sprite button, bottom buttons with tap
 * animations, and a named-button delegate test. Each screen builds its objects in FuncInitialize,
 * mostly from Resources prefabs placed under anchors or UI panels. Taps are wired either to
 * parameterless handler methods or to delegates assigned on button components.
 */
using UnityEngine;
using System;
using static Mirabex.Data;

/// <summary>
/// フォントサンプル画面
/// </summary>
public class TestFontSample : ScreenControllerBase
{
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
        // Every GarbezaUIText under FontTestRoot gets three system texts plus its own object name
        // in parentheses, one per line. This lets each font sample be told apart by its name.
        GameObject rootObj = GameObject.Find("FontTestRoot");
        if (rootObj != null)
        {
            GarbezaUIText[] textArray = rootObj.GetComponentsInChildren<GarbezaUIText>();
            string frontString = Toolbox.SystemText.Get("debug_msg_0001");
            string endString = Toolbox.SystemText.Get("debug_msg_0000");
            string systemID = Toolbox.SystemText.Get("debug_msg_0002");
            foreach (GarbezaUIText text in textArray)
            {
                text.Text = string.Format("{0}\n{1}\n{2}\n({3})", frontString, endString, systemID,text.name);
            }
        }
		return true;
	}

	void OnTapBackButton()
	{
		Toolbox.UIManager.SetNextScreen("FontTest1", null, null, true);	
	}
}

/// <summary>
/// フォントサンプル画面2
/// </summary>
public class TestFontSample1 : ScreenControllerBase
{
    /// <summary>
    /// Instance of the FukidashiRoot prefab. It stays null when FontWnd1 is missing, which makes
    /// OnTapActButton do nothing.
    /// </summary>
    GameObject goFukidashiTest;
    
    /// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
        // 開いた際にフキダシを読み込む。
		GameObject goWindow = GameObject.Find("FontWnd1");
		if (goWindow != null)
        {
			GameObject goPrefab = Resources.Load("Prefabs/FontTest/FukidashiRoot") as GameObject;
            // The prefab goes under FontWnd1's parent, as a sibling of the window, and is raised
            // 300 units.
            goFukidashiTest = GarbezaUIUtility.AddChild(goWindow.transform.parent.gameObject, goPrefab);
            goFukidashiTest.transform.localPosition = new Vector3(0f,300.0f,0f);
        }
		
		return true;
	}

    void OnTapBackButton()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen4", null, null, true);	
	}

    /// <summary>
    /// Searches the whole instance for the FukidashiSprite and FukidashiLabel children. Only when
    /// both carry GarbezaUIParts does it set the label's text id and resize the sprite to the
    /// label.
    /// </summary>
    void OnTapActButton(){
        if (goFukidashiTest != null)
        {
            GarbezaUIParts spritePartsParam = null;
            GarbezaUIParts labelPartsParam = null;
            Transform sprite = GarbezaUIUtility.FindChildRecursively(goFukidashiTest.transform, "FukidashiSprite");
            if (sprite != null)
            {
                GameObject go = sprite.gameObject;
                spritePartsParam = go.GetComponent<GarbezaUIParts>();
            }
            Transform label = GarbezaUIUtility.FindChildRecursively(goFukidashiTest.transform, "FukidashiLabel");
            if (label != null)
            {
                GameObject go = label.gameObject;
                labelPartsParam = go.GetComponent<GarbezaUIParts>();
            }
            
            if (labelPartsParam != null && spritePartsParam != null)
            {
                
                labelPartsParam.Label.SystemID = "debug_msg_0001";
                // The size copy comes after MakePixelPerfect, so the sprite takes the label's
                // width and height as they stand after that call.
                labelPartsParam.Label.Label.MakePixelPerfect();
                spritePartsParam.Sprite.width = labelPartsParam.Label.Label.width;
                spritePartsParam.Sprite.height = labelPartsParam.Label.Label.height;
            }
        }
    }
}


/// <summary>
/// テスト画面1
/// </summary>
public class TestScreen1 : ScreenControllerBase
{
	/// <summary>
	/// SpriteStudio animation object used as a tappable card; OnTapSsCardTest swaps its icon
	/// texture.
	/// </summary>
	SsSprite  cardTest;
	/// <summary>
	/// Holds 1 to 5 after the first tap and picks the card icon texture name.
	/// </summary>
	int cardCounter = 0;

	UILabel labelParts;

    GarbezaUIParts nextButton;

    /// <summary>
    /// Created by CreateTextInParts during FuncInitialize. Both card press handlers call it without
    /// a null check.
    /// </summary>
    TextInManager textInMngr;
	
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
		GameObject topGUI = GameObject.Find("PanelTopGUI");
		
		// アンカーを追加する
		GameObject anchor = GarbezaUIObject.CreateAnchorRoot("Test1Anchor", topGUI);
		// The anchor root is created under PanelTopGUI, then its Center anchor is looked up;
		// everything on this screen except the next button is placed there.
		GameObject testsprite = GarbezaUIUtility.GetAnchor("TopGUI", "Test1Anchor", GarbezaUIValues.Anchor.Center);
		Toolbox.UIManager.AddObject("TopGUI", anchor, true, true);
		
		// ハコを作る
		GameObject prefab = (GameObject)Resources.Load("Prefabs/buttontest");
		if (prefab != null)
		{
			// 読み込んだデータをオブジェクト化する
			GameObject go = Toolbox.UIManager.CreateUIObject(testsprite, "Test1", prefab, false);
			if (go != null)
			{
				// Keeps the first UILabel of the buttontest prefab so the card press handlers can
				// change its text.
				labelParts = go.GetComponentInChildren<UILabel>();
			}
		}
		
		// SS読み込み用
        GameObject ssBase = GarbezaUIUtility.AddChild(testsprite, null);
        ssBase.name = "SsCardTestRoot";
        ssBase.AddComponent<GarbezaUIScaler>();

		// The card animation is loaded under SsCardTestRoot, which carries a GarbezaUIScaler, and
		// raised 50 units if it loads.
		cardTest = SpriteStudioAnimUtility.CreateSSAnimObject2("SsCardTest","UI/SSAnim/AnimData/battle_cardicon_ssa",ssBase); 
		if (cardTest != null)
		{
			cardTest.transform.localPosition = new Vector3(0.0f,50.0f, 0.0f);

			// BOXコライダーをつける。
			cardTest.gameObject.AddComponent<BoxCollider>();
			
			// The BoxCollider added just before gives the card a collider to receive touches.
			GarbezaUICommonButton button = cardTest.gameObject.AddComponent<GarbezaUICommonButton>();
			button.TapAnimation = false;
			button.pressedProc = SsCardTestPressProc;
			button.PressedTime = 0.5f;
		}

		CreateTextInParts( testsprite );
		
		// The shared TestButton prefab is added to the GUI panel, and its first GarbezaUIParts
		// becomes the next button.
		prefab = Resources.Load( "Prefabs/TestButton" ) as GameObject;
		if (prefab != null)
		{
			GameObject guiRoot = Toolbox.UIManager.GetPanel("GUI");
			if( guiRoot != null)
			{
				GameObject resGO = GarbezaUIUtility.AddChild(guiRoot, prefab);
				Toolbox.UIManager.AddObject("GUI", resGO, true, true);
				if (resGO != null)
				{
					nextButton = resGO.GetComponentInChildren<GarbezaUIParts>();
				}
			}
		}

		if (nextButton != null)
		{
			if (nextButton.Button != null)
			{
				// Position and tap delegate are set only when the prefab has a GarbezaUIParts with
				// a Button.
				nextButton.transform.localPosition = new Vector3(0.0f,200.0f, 0.0f);
				nextButton.Button.OnTapDelegate = TapNextButton;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// 実行処理
	/// </summary>
	public override bool FuncExec()
	{

		return true;
	}


	/// <summary>
	/// テスト１ボタン
	/// </summary>
	void OnTapTest1()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen2", null, null, true);	
	}
	
	/// <summary>
	/// ボタンテスト
	/// </summary>
	void OnTap_buttontest_button()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen4", null, null, true);	
	}
	
	/// <summary>
	/// SSAnimカードテスト
	/// </summary>
	void OnTapSsCardTest()
	{
		if (cardTest != null)
		{
			SsPart ssPart = cardTest.GetPart("cardicon");
			if (ssPart != null)
			{
				// Counts 1 to 5 and wraps: after cardicon_005 the next tap gives cardicon_001.
				cardCounter++;
				if (cardCounter > 5)
				{
					cardCounter = 1;
				}

					string texname = "cardicon_00"+cardCounter;
					MirabexUIUtility.ChangeCardIconTexture(ssPart, texname);
			}
		}
	}
	
	/// <summary>
	/// SSAnimカードテスト
	/// </summary>
	void SsCardTestPressProc(GameObject go)
	{
		if (labelParts != null)
		{
			labelParts.text = "ぬぉぉぉぉぉっ！！！";
		}
		
		// This press callback resets the text animation, while OnPressSsCardTest starts it; each
		// also puts different text on the label.
		textInMngr.ResetTextIn();
	}		
	
	
	/// <summary>
	/// SSAnimカードテスト
	/// </summary>
	void OnPressSsCardTest()
	{
		if (labelParts != null)
		{
			labelParts.text = "ぬおっしゃ～ぃ！";
		}
		
		textInMngr.StartTextIn();
	}

	/// <summary>
	/// Adds a TextInRoot child with a scaler and a TextInManager holding three fixed lines. This
	/// must run before either card press handler, since both use textInMngr directly.
	/// </summary>
	void CreateTextInParts( GameObject parent )
	{
		GameObject chObj = GarbezaUIUtility.AddChild(parent, null);
		chObj.name = "TextInRoot";
		chObj.AddComponent<GarbezaUIScaler>();

		textInMngr = chObj.AddComponent<TextInManager>();
		string[] strList = { "寝言は", "　寝てから", "　　言いやがれっ！" };
		textInMngr.InitializeTextInParts( strList );
	}

    void TapNextButton(GameObject goObj)
	{
        Toolbox.UIManager.SetNextScreen("TestScreen2", null, null, true);	
	}
}

/// <summary>
/// テスト画面2
/// </summary>
public class TestScreen2 : ScreenControllerBase 
{ 
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
		GameObject topGUI = GameObject.Find("PanelTopGUI");
		
		// アンカーを追加する
		GameObject anchor = GarbezaUIObject.CreateAnchorRoot("Test2Anchor", topGUI);
		GameObject testsprite = GarbezaUIUtility.GetAnchor("TopGUI", "Test2Anchor", GarbezaUIValues.Anchor.Center);
		Toolbox.UIManager.AddObject("TopGUI", anchor, true, true);
		
		GameObject resPrefab = (GameObject)Resources.Load("TestData/MirabexTestAtlas");
		if (resPrefab != null)
		{
			UIAtlas atlas = resPrefab.GetComponent<UIAtlas>();
			if (atlas != null)
			{
				// Describes a sliced 360 by 60 sprite from the test atlas with a size 28 label.
				GarbezaUIObject.ButtonParam param = new GarbezaUIObject.ButtonParam();
				param.name		= "Test2";
				param.atlas		= atlas;
				param.spritename = "basic_sort01";
				param.scaler	= true;
				param.width		= 360;
				param.height	= 60;
				param.type		= UISprite.Type.Sliced;
				param.label		= "ちょぉ～りゃぁ～";
				param.labelsize	= 28;
				
				// The handler name passed is "OnTap" plus the button name, which gives OnTapTest2
				// here. Renaming param.name therefore means renaming that method too.
				GameObject ibButton = GarbezaUIObject.CreateSpriteButton(param,testsprite,this,"OnTap"+param.name);
				if (ibButton != null)
				{
					UISprite ibSprite = ibButton.GetComponentInChildren<UISprite>();
					ibSprite.transform.localPosition = new Vector3(0.0f,50.0f, 0.0f);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// 実行処理
	/// </summary>
	public override bool FuncExec()
	{

		return true;
	}
	
	/// <summary>
	/// テスト２ボタン
	/// </summary>
	void OnTapTest2()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen3", null, null, true);	
	}
	
	/// <summary>
	/// ここから下はコールバック用
	/// </summary>
	void OnTap_Test2_button()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen3", null, null, true);	
	}
	
}

/// <summary>
/// テスト画面3
/// </summary>
public class TestScreen3 : ScreenControllerBase 
{ 
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
		
		GameObject bottomGUI = GameObject.Find("PanelGUI");
		
		// アンカーを追加する
		GameObject anchor = GarbezaUIObject.CreateAnchorRoot("Test3Anchor", bottomGUI);
		// The buttons go on the Bottom anchor of Test3Anchor; the label below goes on the Top
		// anchor of the same root.
		GameObject testsprite = GarbezaUIUtility.GetAnchor("GUI", "Test3Anchor", GarbezaUIValues.Anchor.Bottom);
		Toolbox.UIManager.AddObject("GUI", anchor, true, true);
				
		GameObject prefab = (GameObject)Resources.Load("Prefabs/BottomButtonTest");
		if (prefab != null)
		{
			// 読み込んだデータをオブジェクト化する
			GameObject go = Toolbox.UIManager.CreateUIObject(testsprite, "Test3", prefab, false);
			GarbezaUICommonButton[] buttons = go.GetComponentsInChildren<GarbezaUICommonButton>();
			foreach (GarbezaUICommonButton button in buttons)
			{
				// Every button in the BottomButtonTest prefab shares the same start and end
				// animation callbacks.
				button.AnimStartFunc = ButtonAnimStart;
				button.AnimEndFunc = ButtonAnimEnd;
			}
		}
		
		testsprite = GarbezaUIUtility.GetAnchor("GUI", "Test3Anchor", GarbezaUIValues.Anchor.Top);
		
		prefab = (GameObject)Resources.Load("Prefabs/TestLabel");
		if (prefab != null)
		{
			// 読み込んだデータをオブジェクト化する
			GameObject go = Toolbox.UIManager.CreateUIObject(testsprite, "TestLabel", prefab, false);
			go.transform.localPosition = new Vector3(0.0f,-50.0f, 0.0f);
		}
		
		return true;
	}

	/// <summary>
	/// 実行処理
	/// </summary>
	public override bool FuncExec()
	{

		return true;
	}
	
	/// <summary>
	/// カードボタン
	/// </summary>
	void OnTap_Button_card()
	{
	}
	
	/// <summary>
	/// 友達ボタン
	/// </summary>
	void OnTap_Button_friend()
	{
	}
	
	/// <summary>
	/// 武器ボタン
	/// </summary>
	void OnTap_Button_weapon()
	{
	}
		
	/// <summary>
	/// ボタン用コールバック
	/// </summary>
	void ButtonAnimStart(GameObject go)
	{
		// Event receiving is turned off while a button animation runs, so other taps are not taken
		// meanwhile.
		Toolbox.UIManager.SetEventReceiver(false);
	}
	
	/// <summary>
	/// ボタン用コールバック
	/// </summary>
	void ButtonAnimEnd(GameObject go)
	{
		// Only Button_card leaves the screen, going to TestScreen1. Any other button turns event
		// receiving back on so the screen responds again.
		if (go.name == "Button_card")
		{
			Toolbox.UIManager.SetNextScreen("TestScreen1", null, null, true);
		}
		else
		{
			Toolbox.UIManager.SetEventReceiver(true);
		}
	}	
	
	/// <summary>
	/// SS動画テスト
	/// </summary>
	void OnTapSsButton()
	{
	}
}

/// <summary>
/// テストボタン画面4
/// </summary>
public class TestScreen4 : ScreenControllerBase 
{ 

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
        GameObject rootObj = GameObject.Find("TestButtonRoot");
        if (rootObj != null)
        {
            GarbezaUICommonButton[] buttons = rootObj.GetComponentsInChildren<GarbezaUICommonButton>();

            foreach (GarbezaUICommonButton button in buttons)
            {
                // Only the button named ButtonFuga gets a delegate here.
                if (button.name == "ButtonFuga")
                {
                    button.OnTapDelegate = OnTapButtonFugaEx;
                }
            }
        }

		return true;
	}

	/// <summary>
	/// 実行処理
	/// </summary>
	public override bool FuncExec()
	{

		return true;
	}
	
	/// <summary>
	/// カードボタン
	/// </summary>
	void OnTapButtonHoge()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen3", null, null, true);	
	}
	
	/// <summary>
	/// 友達ボタン
	/// </summary>
	void OnTapButtonFuga()
	{
		Toolbox.UIManager.SetNextScreen("TestScreen2", null, null, true);	
	}
	
	
	object GetButtonParam()
	{
		return System.DateTime.Now;
	}
	
		/// <summary>
	/// 友達ボタン
	/// </summary>
	void OnTapButtonFugaEx(GameObject param)
	{
	}

}



/// <summary>
/// Places the shared TestButton prefab on the GUI panel 200 units down and sends its tap to
/// TestScreen2.
/// </summary>
public class TestScreen5 : ScreenControllerBase 
{
    GarbezaUIParts nextButton;

    /// <summary>
	/// 初期化処理
	/// </summary>
	public override bool FuncInitialize()
	{
		GameObject resPrefab = Resources.Load( "Prefabs/TestButton" ) as GameObject;
		if (resPrefab != null)
		{
			GameObject guiRoot = Toolbox.UIManager.GetPanel("GUI");
			if( guiRoot != null)
			{
				GameObject resGO = GarbezaUIUtility.AddChild(guiRoot, resPrefab);
				Toolbox.UIManager.AddObject("GUI", resGO, true, true);
				if (resGO != null)
				{
					nextButton = resGO.GetComponentInChildren<GarbezaUIParts>();
				}
			}
		}

		if (nextButton != null)
		{
			if (nextButton.Button != null)
			{
				nextButton.transform.localPosition = new Vector3(0.0f,-200.0f, 0.0f);
				nextButton.Button.OnTapDelegate = TapNextButton;
			}
		}

		return true;
	}

	/// <summary>
	/// 実行処理
	/// </summary>
	public override bool FuncExec()
	{
		return true;
	}
	
	/// <summary>
	/// 終了処理
	/// </summary>
	public override bool FuncFinalize()
	{
		return true;
	}

	/// <summary>
	/// サンプルボタン
	/// </summary>
	void OnTapSample()
	{
		Toolbox.UIManager.SetNextScreen("ScreenName", null, null, true);	
	}
	
    /// <summary>
	/// 次へボタン
	/// </summary>
	void TapNextButton(GameObject goObj)
	{
        Toolbox.UIManager.SetNextScreen("TestScreen2", null, null, true);	
	}
}
