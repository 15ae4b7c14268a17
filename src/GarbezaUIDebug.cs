/*
 * Builds a singleton NGUI debug menu on the "PanelDebugGUI" panel as a stack of button-grid menus,
 * where each new menu hides the one beneath it and a back entry pops it again. Start finds the
 * panel and the "DebugManager" object, adds the menu and info-page components to that object, and
 * installs a corner-hold gesture in FuncAction, which Update runs every frame. CreateDebugMenu
 * lays out its buttons through CreateButtonMenu and CreateButton. Taps on those buttons go by
 * method name to the GarbezaUIDebugMenu component. After a back-enabled menu is pushed or a back
 * tap reveals a menu, Update keeps that menu disabled until m_waitTimer runs out, then re-enables
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GarbezaUIDebug : MonoBehaviour
{
	/// <summary>
	/// Describes one button for CreateDebugMenu; name becomes both the GameObject name and the
	/// suffix of the tap handler's method name, so "Sound" is wired to "OnTapSound".
	/// </summary>
	public class ButtonData
	{
		public string label;
		public string name;
		public int characterSize = 32;
	}

	private GameObject m_panel;
	private UnityEngine.Object m_prefabButton;
	private GameObject m_debugManager;
	/// <summary>
	/// True while a press that began in the top-left corner is held; cleared on release or once the
	/// menu toggles.
	/// </summary>
	private bool m_bPress;
	private bool m_bDisp;
	/// <summary>
	/// Seconds left before Update re-enables the top menu after a back-enabled push or a back tap.
	/// </summary>
	private float m_waitTimer;
	private float m_debugMenuTimer;
	/// <summary>
	/// Run once per frame by Update; Start adds the corner-hold gesture here, and callers can add
	/// more handlers.
	/// </summary>
	public Action FuncAction;
	/// <summary>
	/// Run once and then cleared by the next back tap; CreateDebugMenu with bBack also clears it,
	/// so a callback set before that push does not fire for the new menu.
	/// </summary>
	public Action FuncBackAction;

	// デバッグメニューを使用するにはコードから呼び出す
	void Awake()
	{
		// Keeps the first instance as the singleton across scene loads; any later copy destroys
		// its whole GameObject.
		if( instance_ == null )
		{
			instance_ = this;
			DontDestroyOnLoad( this );
		}
		else
		{
			Destroy( gameObject );
		} 
	}

	// Use this for initialization
	void Start()
	{
		// Later anchors and labels are parented under this panel, and GetAnchor returns null while
		// it is missing.
		m_panel = GameObject.Find("PanelDebugGUI");
		GarbezaUIObject.CreateAnchorRoot("AnchorRoot", m_panel);

		string path = "Prefabs/";
		m_prefabButton = Resources.Load(path+"DebugButton");

		// DebugMenuは全てこいつにはわして動かす
		m_debugManager = GameObject.Find("DebugManager");

		if(m_debugManager != null)
		{
			// Buttons are wired to this GarbezaUIDebugMenu by method name, so if DebugManager is
			// missing, CreateButton leaves the buttons without a tap handler.
			m_debugManager.AddComponent(typeof(GarbezaUIDebugMenu));
			debugItem = (GarbezaUIDebugItem)m_debugManager.AddComponent(typeof(GarbezaUIDebugItem));
		}

		// Menus can be created only after Start, because CreateDebugMenu uses this stack without
		// checking it for null.
		m_menuStack = new Stack<GameObject>();
		m_objList = new List<GameObject>();

		m_debugMenuTimer = 0;

		// A press that starts with x under 20% of the width and y over 80% of the height toggles
		// the top menu once it has been held past 0.75 seconds. Mouse y grows upward, so this
		// region is the top-left corner: on a 1080x1920 screen, x < 216 and y > 1536.
		FuncAction += ()=>
		{
			if( Input.GetButtonDown( "Fire1" ))
			{
				if (Screen.width*0.2f > Input.mousePosition.x)
				{
					if (Screen.height*0.8f < Input.mousePosition.y)
					{
						m_bPress = true;
						m_debugMenuTimer = 0.0f;
					}
				}
			}

			// A release anywhere ends the hold, so a short tap never toggles.
			if( Input.GetButtonUp( "Fire1" ))
			{
				m_bPress = false;
			}

			if( m_bPress )
			{
				if(m_debugMenuTimer > 0.75f)
				{
					if(m_menuStack.Count > 0)
					{
						// ここでスタックにつまれているものの表示を切り替えたりする
						GameObject go = m_menuStack.Peek();
						if( go != null )
						{

							// とりあえずトグル的に表示非表示を切り替える
							SetVisibleMenu(!(go.activeSelf));
						
							m_bPress = false;
							m_debugMenuTimer = 0.0f;
						}
					}
				}

				// The timer grows only after the check, so the toggle lands on the first frame
				// after more than 0.75 seconds; with an empty stack the hold keeps counting and
				// nothing happens.
				m_debugMenuTimer += Time.deltaTime;				
			}
		};
	}

	// Update
	// Function Pointerを使ってスキップしやすいRootクラス的なやり方

	/// <summary>
	/// 【Public Methods】================================================================================
	/// </summary>
	private static GarbezaUIDebug instance_ = null;

	public static GarbezaUIDebug Instance
	{
		get
		{
			return instance_;
		}
	}

	private GarbezaUIDebugItem debugItem;

	public GarbezaUIDebugItem DebugItem
	{
		get
		{
			return debugItem;
		}
	}

	/// <summary>
	/// Returns false and stores nothing when no DebugManager was found at Start or Start has not
	/// yet run.
	/// </summary>
	public bool SetDebugLogFunc(GarbezaUIDebugItem.PageType type, Func<string>func)
	{
		if(debugItem == null)
		{
			return false;
		}

		debugItem.SetLogFunc(type, func);
		return true;
	}

	public bool SetCurrentPage(GarbezaUIDebugItem.PageType type)
	{
		if(debugItem == null)
		{
			return false;
		}

		debugItem.SetCurrentPage(type);
		return true;
	}

	/// <summary>
	/// Wraps an instance of the "Prefabs/DebugLabel" prefab, named "Label", in a child that has a
	/// GarbezaUIScaler; callers reach the text with GetComponentInChildren&lt;UILabel&gt;. If the
	/// prefab child cannot be made, the empty wrapper is still returned.
	/// </summary>
	public GameObject CreateLabel(GameObject parent, string name, string str = "", bool bScaler = true)
    {
        GameObject label = GarbezaUIUtility.AddChild(parent);
        label.name = name;

        label.AddComponent<GarbezaUIScaler>();

        GameObject label_contents = GarbezaUIUtility.AddChild(label, (GameObject)Resources.Load("Prefabs/DebugLabel"));
        if( label_contents != null )
        {
            label_contents.name = "Label";
            UILabel label_text = label_contents.GetComponent<UILabel>();
            label_text.text = str;
        }
        return label;
    }

    // UIButtonタイプのDebugMenu作成
    // @param name ボタン名及び次のMenu名に使われる
    // @return GameObject
    public GameObject CreateButton(GameObject parent, GameObject reciever, string name, string label, int characterSize = 32)
    {
        GameObject button = GarbezaUIUtility.AddChild(parent, m_prefabButton as GameObject);
        if ( button != null )
        {
            button.name = name;
            GarbezaUIUtility.SetLayerRecursively(button, parent.layer);

            // The text is expected at "Button/Label"; if that path or its UILabel is missing, the
            // button keeps the prefab's text.
            Transform button_label = button.transform.Find("Button/Label");
			if( button_label != null )
			{			
				UILabel text = button_label.GetComponent<UILabel>();
				if (text != null)
				{
					text.text = label;
				}
			}

            UIButton ui_button = button.GetComponentInChildren<UIButton>();
            if (ui_button != null && m_debugManager != null)
            {
                // NGUI looks up the method by name on GarbezaUIDebugMenu when the button is
                // tapped, e.g. "DebugMenuBackButton" calls "OnTapDebugMenuBackButton"; nothing
                // checks at compile time that the method exists.
                EventDelegate event_delegate = new EventDelegate();
				event_delegate.target = m_debugManager.GetComponent<GarbezaUIDebugMenu>();
                event_delegate.methodName = "OnTap" + name;
                ui_button.onClick.Add(event_delegate);
            }
        }
       
        return button;
    }

    private GameObject CreateButtonMenu(GameObject parent, GameObject reciever, string name, List<ButtonData> buttonDataList, int size_x)
    {
        GameObject menu = GarbezaUIUtility.AddChild(parent);
        if (menu != null)
        {
            menu.name = name;

            int createButtonCount = 0;

            int spaceX = 8;
            int spaceY = 8;

            float width = 0;
            float height = 0;
            int rest;
            // The row count is the ceiling of count / size_x: 5 buttons with size_x 2 give 2 rest
            // 1, so 3 rows. A size_x of 0 throws DivideByZeroException.
            int size_y = Math.DivRem(buttonDataList.Count, size_x, out rest);
            size_y = ((rest == 0) ? size_y : size_y + 1);

            ButtonData buttonData;
            int i, j;
            for (i = 0; i < size_y; i++)
            {
                if (createButtonCount == buttonDataList.Count)
                    break;

                for (j = 0; j < size_x; j++)
                {
                    buttonData = buttonDataList[createButtonCount];
                    GameObject go = CreateButton(menu, reciever, buttonData.name, buttonData.label, buttonData.characterSize);
                    Transform t = go.transform.Find("Button");
                    GameObject button = t.gameObject;
                    // Only the first button's UIWidget is measured, and every cell uses its size.
                    if (createButtonCount == 0)
                    {
                        // ここだと生成したオブジェクトのUIWidgetコンポーネントから取得している。
                        UIWidget widget = t.GetComponent<UIWidget>();
                        if (widget != null)
                        {
                            width = widget.width;
                            height = widget.height;
                        }
                    }
                    // Row i, column j sits at ((width+8)*j, -(height+8)*i); with 200x60 buttons,
                    // row 1 column 1 lands at (208, -68).
                    button.transform.localPosition = new Vector2((width + spaceX) * j, (-height - spaceY) * i);
                    createButtonCount++;

                    // This stops mid-row after the last entry; the outer loop still increments i,
                    // so i ends equal to the row count.
                    if (createButtonCount == buttonDataList.Count)
                        break;
                }
            }

            GameObject label = CreateLabel(menu, "DebugMenuName");
            UILabel labelText = label.GetComponentInChildren<UILabel>();
			labelText.overflowMethod = UILabel.Overflow.ResizeFreely;

            // The stack enumerates the newest menu first, so pushing the names into a second stack
            // makes the breadcrumb read from the root outward.
            Stack<string> ary = new Stack<string>();
            foreach (GameObject g in m_menuStack)
            {
                ary.Push(g.name);
            }

            int cnt = 0;
            foreach (string n in ary)
            {
                // A line break goes before every fourth name, so at most three names share a line.
                if (cnt > 0 && cnt % 3 == 0)
                {
                    labelText.text += "\n";
                }
                cnt++;
                labelText.text += n + "->";
            }

            // The new menu is not on m_menuStack yet, so its name goes last: with "Top" and
            // "Sound" stacked, a new "Volume" reads "Top->Sound->Volume".
            labelText.text = ((ary.Count > 0) ? labelText.text + name : name);
			// Puts the title left of the first column and half a row above the line below the last
			// row. With 3 rows of height 60, y is -68*3 + 30 = -174; an empty list gives (-8, 0).
			label.transform.localPosition = new Vector2( -(width / 2 + spaceX), (-height - spaceY) * i + (height / 2));
        }

        return menu;
    }
    //!! @brief デバッグメニュー作成
    /// @param parent 親オブジェクト
    /// @param reciever ボタンのレシーバ
    /// @param name この階層のデバッグメニューの名前
    /// @param buttonDataList 行に配置するボタン達
    /// @param size_x 1行あたりのボタンの数
    /// @param bBack 戻るボタンを作るか
    /// @return デバッグメニューのゲームオブジェクト
    public GameObject CreateDebugMenu(GameObject parent, GameObject reciever, string name, List<ButtonData> buttonDataList, int size_x, bool bBack = false)
    {
        // すでにあるメニューゲームオブジェクトを非表示にする
        if (m_menuStack.Count > 0)
        {
            GameObject go = m_menuStack.Peek();
            go.SetActive(false);
        }

        if (bBack)
        {
            ButtonData bd = new ButtonData();
            bd.label = "戻る";
            bd.name = "DebugMenuBackButton";
            // The back entry is appended to the caller's own list, so reusing that list adds a
            // second back button.
            buttonDataList.Add(bd);
        }

        GameObject obj = Instance.CreateButtonMenu(parent, reciever, name, buttonDataList, size_x);
        m_menuStack.Push(obj);



        // 戻るボタン専用メニューに、戻るボタンがスタックの先頭に来たタイミングで、ふたたび戻るボタンが表示されないようにする処理
        if (bBack)
        {
            // Disables the new menu and starts a 0.2-second countdown. When it ends, Update
            // re-enables whichever menu is then on top and tints its sprites white.
            GarbezaUIUtility.SetEnabled(obj, false, false);
            m_waitTimer = 0.2f;

            FuncBackAction = null;
        }

        return obj;
    }

    public GameObject GetPanel()
    {
        return m_panel;
    }

    /// <summary>
    /// Looks under "AnchorRoot" for the side's anchor and makes one with CreateAnchor when it is
    /// absent; returns null when Start did not find the panel.
    /// </summary>
    public GameObject GetAnchor(GarbezaUIValues.Anchor side)
    {
        if (m_panel == null)
        {
            return null;
        }

        Transform t = null;
        switch (side)
        {
            case GarbezaUIValues.Anchor.Top:
                t = m_panel.transform.Find("AnchorRoot/AnchorTop");
                break;
            case GarbezaUIValues.Anchor.Center:
                t = m_panel.transform.Find("AnchorRoot/AnchorCenter");
                break;
            case GarbezaUIValues.Anchor.Bottom:
                t = m_panel.transform.Find("AnchorRoot/AnchorBottom");
                break;
        }
        if (t == null)
        {
            t = CreateAnchor(m_panel, side);
        }

        return (t != null) ? t.gameObject : null;
    }

    /// <summary>
    /// Adds a UIAnchor child under parent with its name and side set to match the requested side;
    /// runOnlyOnce false keeps it realigning rather than stopping after its first pass. Any other
    /// Anchor value leaves the name and side at their defaults.
    /// </summary>
    private Transform CreateAnchor(GameObject parent, GarbezaUIValues.Anchor side)
    {
        GameObject go = null;
        UIAnchor ua = null;

        go = GarbezaUIUtility.AddChild(parent);
        if (go != null)
        {
            ua = go.AddComponent<UIAnchor>();

            switch (side)
            {
                case GarbezaUIValues.Anchor.Top:
                    go.name = "AnchorTop";
                    ua.side = UIAnchor.Side.Top;
                    break;
                case GarbezaUIValues.Anchor.Center:
                    go.name = "AnchorCenter";
                    ua.side = UIAnchor.Side.Center;
                    break;
                case GarbezaUIValues.Anchor.Bottom:
                    go.name = "AnchorBottom";
                    ua.side = UIAnchor.Side.Bottom;
                    break;
            }

            ua.runOnlyOnce = false;
        }

        return (go != null) ? go.transform : null;
    }

    public void DestroyAllObjects()
    {
        
    }

    public bool IsDispMenu()
    {
        return m_bDisp;
    }

    /// <summary>
    /// True shows only the top menu and hides every menu beneath it; false hides all of them. An
    /// empty or uncreated stack returns early and leaves IsDispMenu unchanged.
    /// </summary>
    public void SetVisibleMenu(bool flag)
    {
        if (m_menuStack == null || m_menuStack.Count == 0) return;

        GameObject go = m_menuStack.Peek();
		if ( flag ) 
        {
            foreach (GameObject g in m_menuStack)
            {
                g.SetActive(g == go);
            }
        }
        else 
        {
            foreach (GameObject g in m_menuStack)
            {
                g.SetActive(false);
            }
        }

        m_bDisp = flag;
    }

    public void SetVisibleDebugInfo(bool flag)
    {
        if (debugItem != null)
        {
			// DebugInfoRoot exists only after GarbezaUIDebugItem's Start has built its page.
			debugItem.DebugInfoRoot.SetActive(flag);
        }
    }

    private Stack<GameObject> m_menuStack;
    /// <summary>
    /// Objects that callers register here are destroyed on every back tap.
    /// </summary>
    private List<GameObject> m_objList;

    public List<GameObject> ObjList
    {
        get { return m_objList; }
    }

    void Update() 
	{
		if( FuncAction != null)
		{
			FuncAction();
		}
		
		// When the countdown crosses zero, the current top menu is re-enabled; this needs the
		// stack to be non-empty at that moment.
		if( m_waitTimer > 0.0f ) 
		{
			m_waitTimer -= Time.deltaTime;
			if( m_waitTimer <= 0.0f ) 
			{
				m_waitTimer = 0.0f;
				GarbezaUIUtility.SetEnabled(m_menuStack.Peek(), true, false);
                GarbezaUIUtility.SetSpriteColor(m_menuStack.Peek(), Color.white);
			}
		}
	}

    /// <summary>
    /// Lets code run the same back step as tapping the back button.
    /// </summary>
    public void PressBackButton()
    {
        OnTapDebugMenuBackButton();
    }

    private void OnTapDebugMenuBackButton()
    {
        if (FuncBackAction != null) 
        {
            FuncBackAction();
			FuncBackAction = null;
		}
		
        foreach (GameObject obj in ObjList)
        {
			GarbezaUIUtility.SafeDestroy(obj);
        }

        // Needs at least two stacked menus, because Pop or Peek on an empty Stack throws
        // InvalidOperationException.
        Destroy(m_menuStack.Pop());

        // The revealed menu becomes visible but stays disabled for 0.2 seconds, the same as a
        // newly pushed back menu.
        GameObject go_disp = m_menuStack.Peek();
        go_disp.SetActive(true);

        GarbezaUIUtility.SetEnabled(go_disp, false, false);
        m_waitTimer = 0.2f;
    }

}
