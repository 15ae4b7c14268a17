/*
 * Builds and drives the item shop shown over the battle screen, along with the store purchase flow
 * behind it. Shop parts are created from ShopPartsRootInitInfo into ShopPartsRootDictionary, and
 * the Show/Set methods then place, label and wire those parts by key. A purchase runs as a phase
 * machine: a buy tap calls StartPurchase, PurchaseInitialize hands ExecPurchase to funcState, and
 * each ExecPurchase call advances NowPhase through request, result polling and finalize. The
 * shared fields isBuyNow, NowPhase, itemNo and itemBox link the phases to the popup handlers. The
 * handlers restore scrolling, the tap blocker and the back button when a purchase ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using static Mirabex.Data;

public partial class ScreenBattle : ScreenControllerBase
{
    /// <summary>
    /// Purchase-state codes compared against CaesarPurchase.GetPurchaseState(); any other code
    /// sends PucahseResultWait down its final reset branch.
    /// </summary>
    private const int PurchaseStateWait = 2;
    private const int PurchaseStateSuccess = 3;
    private const int PurchaseStateFailed = 4;
    private const int PurchaseStateUserCancel = 5;
    private const int PurchaseStateUserRestoreCancel = 6;

    /// <summary>
    ///
    /// </summary>
    public void CreateShopUIPrefabInstance()
    {
        SetShopPrefabInitParams();

        // Copies the keys to an array before the loop, so the dictionary is never enumerated while
        // instances are created.
        ScreenBattle.ShopPrefabName[] keys = ShopPartsRootInitInfo.Keys.ToArray();
        foreach (var key in keys)
        {
            string name = key.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(name, ShopPartsRootInitInfo[key], ShopPartsRootDictionary);
        }
    }

    public void CreateGlobalMenu()
    {
        // Creates the menu object only if none named HomeGlobalMenu exists, so repeated calls
        // never add a second menu.
        GameObject obj = GameObject.Find("HomeGlobalMenu");
        if (obj == null)
        {
            obj = new GameObject("HomeGlobalMenu");
            var menu = obj.AddComponent<GlobalMenuFactory>();
            menu.ShowGlobalMenu();

            menu.HideBottomGlobalMenu();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public void ShowMenu()
    {
        // Row i shows product ITEM_NUM - i, so the top row holds product 0. With ITEM_NUM 5,
        // ShopList_5 sits at LIST_START_POSITION with product 0, and ShopList_1 sits at
        // LIST_START_POSITION - 4 * LIST_OFFSET with product 4.
        for (int i = ScreenItemMenu.ITEM_NUM; 1 <= i; i--)
        {
            string shopItemName = ScreenBattle.ShopPrefabName.ShopList + "_" + i;
            if (ShopPartsRootDictionary.ContainsKey(shopItemName))
            {
                ShopPartsRootDictionary[shopItemName].transform.localPosition = new Vector2(0.0f, ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_OFFSET * (ScreenItemMenu.ITEM_NUM - 1 - (i - 1)));
                ShopPartsRootDictionary[shopItemName].SetChildText("nameText", DataShopInfo.ProductInfoList[ScreenItemMenu.ITEM_NUM - i].Name);
                ShopPartsRootDictionary[shopItemName].SetChildText("priceText", string.Format(Toolbox.SystemText.Get("screen_itemmenu_01"), DataShopInfo.ProductInfoList[ScreenItemMenu.ITEM_NUM - i].Price));

                // 購入ボタンの横のマークを消す
                ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("badge", false);

                ShopPartsRootDictionary[shopItemName].SetActive(true);
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ShowReadMe()
    {
        int index = 0;

        string shopItemName = ScreenBattle.ShopPrefabName.ShopTopList.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            float offset = 20;
            // index is 0, so (index - 1) is -1 and the multiplier becomes ITEM_NUM. The board
            // lands one LIST_OFFSET below the lowest shop row, then 20 units further down.
            ShopPartsRootDictionary[shopItemName].transform.localPosition = new Vector2(0.0f, ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_OFFSET * (ScreenItemMenu.ITEM_NUM - 1 - (index - 1)) - offset);
            ShopPartsRootDictionary[shopItemName].SetChildTextId("UILabel", "lbl_shop_0012");
            ShopPartsRootDictionary[shopItemName].SetActive(true);
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ShowHomeBg()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeBg.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetActive(true);
            GarbezaUIParts obj = ShopPartsRootDictionary[shopItemName].GetUIParts("HomeBg");

            if (obj != null)
            {
                // Pushes the background 100 units back on z and adds a collider the size of the
                // screen's width and height, so the background can take raycast hits across the
                // screen.
                obj.transform.localPosition += new Vector3(0.0f, 0.0f, 100.0f);
                BoxCollider col = obj.gameObject.AddComponent<BoxCollider>();
                col.size = new Vector3(Screen.width, Screen.height);
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ShowHomeTitle()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetActive(true);
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void SetTopMenuButtonText()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetChildTextId("TitleText", "screen_itemmenu_title01");
            // Both labels shift 11 units along negative z from wherever they are, so each call
            // moves them again.
            ShopPartsRootDictionary[shopItemName].GetUIParts("TitleText").transform.localPosition += new Vector3(0.0f, 0.0f, -11.0f);
            ShopPartsRootDictionary[shopItemName].GetUIParts("BackButtonText").transform.localPosition += new Vector3(0.0f, 0.0f, -11.0f);
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void SetTopMenuBackButton()
    {
        // Gives the back button its normal role of leaving the shop. SetTopCancelButton and
        // ResetTopMenuBackButton replace this handler during a purchase.
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("BackButton");
            if (uiButton != null)
            {
                uiButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ResetTopMenuBackButton()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("BackButton");
            if (uiButton != null)
            {
                uiButton.OnTapDelegate = null;
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="gameObject"></param>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        // 多重購入防止
        if (isBuyNow)
            return;

        // Leaving is blocked while isBuyNow is set. Otherwise the shop UI is destroyed under a 0.2
        // s black fade-out, and ShowBattleContinue runs once the fade-in finishes.
        UI.FadeOut(0.2f, Color.black, "FadeGUI", () =>
        {
            DestroyItemShopUIPrefabInstance();
            UI.FadeIn(0.2f, Color.black, "FadeGUI", ShowBattleContinue);
        });
    }

    /// <summary>
    ///
    /// </summary>
    public void SetTopMenuSwitchButtonVisible()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("SystemButton", false);
            ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void SetTopCancelButton()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.HomeTitle.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("BackButton");
            if (uiButton != null)
            {
                // Installed by PucahseResultWait as soon as the store returns any non-wait state,
                // so the back button closes the result popup instead of leaving the shop.
                uiButton.OnTapDelegate = TappedButtonCancel;
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="obj"></param>
    private void TappedButtonCancel(GameObject obj)
    {
        // Clears the popup and the busy flag and puts the leave-shop handler back on the back
        // button. NowPhase is left as it is.
        if (itemBox != null)
        {
            DestroyObject(itemBox.gameObject);
        }

        isBuyNow = false;
        // ボタン処理を戻す
        SetTopMenuBackButton();
        SetCanSlide(true);
        EnableScreenBlocker(false);
    }

    /// <summary>
    ///
    /// </summary>
    public void SetReadMeButton()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.ShopTopList.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("ListBoard");
            if (uiButton != null)
            {
                uiButton.OnTapDelegate = TappedReadMeButton;
            }

            var label = ShopPartsRootDictionary[shopItemName].GetUIParts("UILabel");
            if (label != null)
            {
                label.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -12.0f);
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ResetReadMeButton()
    {
        string shopItemName = ScreenBattle.ShopPrefabName.ShopTopList.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("ListBoard");
            if (uiButton != null)
            {
                uiButton.OnTapDelegate = null;
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="obj"></param>
    public void TappedReadMeButton(GameObject obj)
    {
        // Blocks taps and detaches this handler at once, so repeated taps during the 0.25 s delay
        // before the notice window opens do nothing.
        EnableScreenBlocker(true);
        ResetReadMeButton();
        SetCanSlide(true);

        StartCoroutine(WaitForCallback(0.25f, () => { ShowNoticeWindow(); }));
    }

    /// <summary>
    ///
    /// </summary>
    public void SetMenuBuyButton()
    {
        // Indexes ShopPartsRootDictionary without a ContainsKey check, unlike ShowMenu, so every
        // ShopList_1 to ShopList_ITEM_NUM entry must already exist or this throws.
        for (int i = ScreenItemMenu.ITEM_NUM; 1 <= i; i--)
        {
            string shopItemName = ScreenBattle.ShopPrefabName.ShopList + "_" + i;
            string key = ScreenItemMenu.ShopParts.UIButton.ToString();
            if (ShopPartsRootDictionary[shopItemName].ContainsUIPartsKey(key))
            {
                ShopPartsRootDictionary[shopItemName].SetChildTextId("UILabelBuy", "screen_itemmenu_02");

                // 購入ボタンの横のマークを消す
                ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("badge", false);

                // 購入ボタンスクリプトにあるボタン処理をItem_Menu用に再定義
                var itembutton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("UIButton");
                if (itembutton != null)
                {
                    itembutton.OnTapDelegate = TappedBuyButton;
                }
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void SetSlideObject()
    {

        string shopItemName = string.Empty;

        // Reuses an existing slide manager on this object, or adds one. SetCanSlide dereferences
        // SlideManager, so this must run before any call to SetCanSlide.
        SlideManager = gameObject.GetComponent<MirabexUISlideManager>();

        if (SlideManager == null)
            SlideManager = gameObject.AddComponent<MirabexUISlideManager>();

        // Registers every shop row and the read-me board with the slide manager, so they all
        // scroll together between LIST_START_POSITION and LIST_END_POSITION.
        for (int i = ScreenItemMenu.ITEM_NUM; 1 <= i; i--)
        {
            shopItemName = ScreenBattle.ShopPrefabName.ShopList + "_" + i;
            if (ShopPartsRootDictionary.ContainsKey(shopItemName))
            {
                SlideManager.SetSlideObject(ShopPartsRootDictionary[shopItemName].gameObject);
            }
        }

        shopItemName = ScreenBattle.ShopPrefabName.ShopTopList.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            SlideManager.SetSlideObject(ShopPartsRootDictionary[shopItemName].gameObject);
        }

        SlideManager.SlideMode = MirabexUISlideManager.SlideMethod.Vertical;

        SlideManager.ListStartPosition = ScreenItemMenu.LIST_START_POSITION;
        SlideManager.ListEndPosition = ScreenItemMenu.LIST_END_POSITION;

        SlideManager.canSlide = CheckCanSlide();
    }

    /// <summary>
    ///
    /// </summary>
    public void CreateScrollBar()
    {
        //スクロールバーの位置調整
        string shopItemName = ScreenBattle.ShopPrefabName.ShopList + "_1";
        if (ShopPartsRootDictionary.ContainsKey(shopItemName) && 0 < ScreenItemMenu.ITEM_NUM)
        {
            // Uses ShopList_1's board height for all rows. calcSize works out to LIST_OFFSET *
            // (ITEM_NUM - 1), the distance from the first row to the last, because boardInterval
            // plus partsSize.y is LIST_OFFSET.
            Vector3 partsSize = ShopPartsRootDictionary[shopItemName].GetUIParts("ShopListBoard").GetPartsSize();
            float calcStartY = ScreenItemMenu.LIST_START_POSITION + partsSize.y / 2;
            float boardInterval = ScreenItemMenu.LIST_OFFSET - partsSize.y;
            float calcSize =  boardInterval * (ScreenItemMenu.ITEM_NUM - 1) + partsSize.y * (ScreenItemMenu.ITEM_NUM - 1);
            // The ratio of visible span to list span, as in CheckCanSlide. A scroll bar is built
            // only when the list is longer than the view (ratio below 1).
            float checkCaSlide = (ScreenItemMenu.LIST_START_POSITION - (ScreenItemMenu.LIST_END_POSITION) - GarbezaUIResolution.differenceScreenHeight) / (calcSize);
            if (checkCaSlide < 1)
            {
                var pgo = Toolbox.UIManager.GetPanel("GUI", false);
                if (pgo != null)
                {
                    // Anchors the bar to the top of the GUI panel once. It is placed 280 units
                    // right, with its y taken from the top edge of the first row (calcStartY)
                    // minus 480.
                    anchorObj = GarbezaUIUtility.AddChild(pgo, null);


                    UIAnchor anc = anchorObj.AddComponent<UIAnchor>();
                    anc.side = UIAnchor.Side.Top;
                    anc.runOnlyOnce = true;
                    MirabexCommonScrollbar scrollBar = MirabexCommonScrollbar.Create(anchorObj, -1, true);

                    Toolbox.UIManager.AddObject("GUI", scrollBar.gameObject, true, true);

                    // 位置調整
                    scrollBar.transform.localPosition = new Vector3(280, calcStartY - 480, 0);

                    // Track length is the visible span plus one board height, and the thumb is
                    // that length times the ratio. For example, a span of 400, a board of 100 and
                    // a ratio of 0.5 give a track of 500 and a thumb of 250.
                    scrollBar.SetBarSize((int)(ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_END_POSITION + partsSize.y), (int)((ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_END_POSITION + partsSize.y) * checkCaSlide));
                    SlideManager.scrollRate = (pos) =>
                    {
                        // The scrollable distance is the list span minus the visible span. With
                        // calcSize 600 and a span of 400, a slide position of 100 gives a rate of
                        // 0.5, and positions outside 0–200 clamp to 0 or 1.
                        float newcalcSize = calcSize - (ScreenItemMenu.LIST_START_POSITION - ScreenItemMenu.LIST_END_POSITION);
                        float val = (pos / newcalcSize);
                        val = Mathf.Clamp(val, 0f, 1f);
                        scrollBar.SetRate(val);
                    };

                    Toolbox.ScreenSlideManager.AddSlideObject(scrollBar.gameObject);
                }
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <returns></returns>
    public bool CheckCanSlide()
    {
        // With no items there is nothing to measure, and the ShopList_1 lookup below would fail.
        if (ScreenItemMenu.ITEM_NUM < 1)
        {
            return false;
        }
        string shopItemName = ScreenBattle.ShopPrefabName.ShopList + "_1";
        Vector3 partsSize = ShopPartsRootDictionary[shopItemName].GetUIParts("ShopListBoard").GetPartsSize();
        float boardInterval = ScreenItemMenu.LIST_OFFSET - partsSize.y;
        float calcSize = boardInterval * (ScreenItemMenu.ITEM_NUM - 1) + partsSize.y * (ScreenItemMenu.ITEM_NUM - 1);
        // For example, LIST_OFFSET 120 and ITEM_NUM 6 give calcSize 600. A span of 400 with no
        // screen-height difference gives 0.67, so the list slides. With ITEM_NUM 1, calcSize is 0,
        // and a positive numerator gives float infinity, so sliding stays off.
        float checkCaSlide = (ScreenItemMenu.LIST_START_POSITION - (ScreenItemMenu.LIST_END_POSITION) - GarbezaUIResolution.differenceScreenHeight) / (calcSize);
        if (1 <= checkCaSlide)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="value"></param>
    public void SetCanSlide(bool value)
    {
        // The argument can only turn sliding off; it is never enabled when the list fits on
        // screen.
        SlideManager.canSlide = CheckCanSlide() && value;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="obj"></param>
    private void TappedBuyButton(GameObject obj)
    {
        // ↓多重呼び出し防止策---------------------------------------
        if (isBuyNow)
            return;
        // ↑多重呼び出し防止策---------------------------------------

        MirabexUIPartsRootManager parent = obj.transform.parent.parent.GetComponent<MirabexUIPartsRootManager>();
        if (parent != null)
        {
            // アイテム番号
            int itemNo = MirabexUIUtility.ExtractNameToInt(parent.GetName());

            // Converts the row number in the parent's name to a product index using the same
            // mapping as ShowMenu: with ITEM_NUM 5, ShopList_5 becomes product 0.
            int invItemNo = ScreenItemMenu.ITEM_NUM - itemNo;
            {
                this.itemNo = invItemNo;
                // Only requests the purchase. StartPurchase ignores the call unless NowPhase is
                // NotStart, and ExecPurchase then carries it forward.
                StartPurchase();
            }

            var globalMenu = GlobalMenuFactory.instance;
            if (globalMenu != null)
            {
                // Hands the world position of the buy label to the global menu, which uses it as
                // the start of its orb effect.
                var buyLabel = parent.GetUIParts()["UILabelBuy"];
                if (buyLabel != null)
                {
                    globalMenu.SetOrbEffectStartPosition(parent.GetUIParts()["UILabelBuy"].transform.position);
                }
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void StartPurchase()
    {
        // Both conditions must hold, so a second tap during any phase of a running purchase is
        // ignored.
        if (NowPhase == ScreenItemMenu.PurchasePhase.NotStart && !isBuyNow)
        {
            NowPhase = ScreenItemMenu.PurchasePhase.Start;
            isBuyNow = true;
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ExecPurchase()
    {
        // Each call advances at most one step. Start → PurchaseRequest → ResultWait, with
        // ResultWait repeating until the store reports a result. NotStart and Finalize do nothing
        // here.
        switch (NowPhase)
        {
            case ScreenItemMenu.PurchasePhase.NotStart:
                break;
            case ScreenItemMenu.PurchasePhase.Start:
                PuchaseStart();
                break;
            case ScreenItemMenu.PurchasePhase.PurchaseRequest:
                PurchaseRequest();
                break;
            case ScreenItemMenu.PurchasePhase.ResultWait:
                PucahseResultWait();
                break;
            case ScreenItemMenu.PurchasePhase.Finalize:
                break;
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void PurchaseInitialize()
    {
        // The plugin must be created, then configured with the server endpoints, save file and
        // user data, then have its library initialised, in that order, before the state queries
        // below.
        CaesarPurchase.PluginCreate();

        CaesarPurchase.Initialize
            (
                CustomPreference.GetApplicationServerURL() + ScreenItemMenu.CREATE_PAYLOAD_URL,
                CustomPreference.GetApplicationServerURL() + ScreenItemMenu.RECEIPT_CHECK_URL,
                CustomPreference.GetApplicationServerURL() + ScreenItemMenu.CANCEL_URL,
                ScreenItemMenu.SAVE_FILE,
                UserStatus.isSuper.ToString(),
                UserStatus.UserId
            );
        CaesarPurchase.InitializeLibrary();

        // 購入状態確認
        if (CaesarPurchase.IsRestorePurchase())
        {
            // A restorable purchase is completed at once. ExecPurchaseSuccess moves the phase
            // straight on from ResultWait to Finalize and reports the purchase to the server.
            NowPhase = ScreenItemMenu.PurchasePhase.ResultWait;
            Debug.Log("@@@@@@@@ Shop Item Restoring");
            ExecPurchaseSuccess();
        }
        else if (CaesarPurchase.GetPurchaseState() == PurchaseStateSuccess)
        {
            // A stored success state is left for the next ExecPurchase poll, which reads the same
            // state and runs the success path.
            NowPhase = ScreenItemMenu.PurchasePhase.ResultWait;
        }
        else
        {
            NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
        }
        // Assigned last, so the phase is decided before ExecPurchase is first driven through
        // funcState.
        funcState = ExecPurchase;
    }

    /// <summary>
    ///
    /// </summary>
    /// <returns></returns>
    public void PuchaseStart()
    {
        NowPhase = ScreenItemMenu.PurchasePhase.PurchaseRequest;
    }

    /// <summary>
    ///
    /// </summary>
    /// <returns></returns>
    public void PurchaseRequest()
    {
        // UIスクロール禁止
        SetCanSlide(false);

        EnableScreenBlocker(true);

        // The monthly spending check runs only when a limit is set, and only while no popup
        // (itemBox) is open.
        if (UserStatus.PaymentLimit > 0)
        {
            if (itemNo <= 0)
                itemNo = 0;
            else if (itemNo >= (ScreenItemMenu.ITEM_NUM - 1))
                itemNo = (ScreenItemMenu.ITEM_NUM - 1);

            if (itemBox == null)
            {
                int myPrice = DataShopInfo.ProductInfoList[itemNo].Price;
                // Remaining allowance is the limit minus this month's spending, shown as 0 when
                // negative. For example, a limit of 5000 with 4200 spent leaves 800, so a product
                // priced 1200 brings up the limit popup.
                int dif = UserStatus.PaymentLimit - UserStatus.PaymentMonth;
                string message = string.Format(Toolbox.SystemText.Get("sys_msg_0034"), UserStatus.PaymentLimit, (dif > 0) ? dif : 0);
                if (dif < myPrice)
                {
                    CreatePopup(Toolbox.SystemText.Get("sys_msg_0035"), message, Toolbox.SystemText.Get("lbl_btn_0010"), (obj, messageBox) =>
                    {
                        Toolbox.ScreenSlideManager.RemoveFadeParts(itemBox.gameObject);
                        UI.RemoveObject("TopGUI", itemBox.gameObject);
                        DestroyObject(itemBox.gameObject);

                        EnableScreenBlocker(false);
                        isBuyNow = false;
                        SetCanSlide(true);

                        NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
                    },string.Empty, null);

                    // Leaves NowPhase at PurchaseRequest. The popup's button clears the blocker
                    // and the busy flag and sets the phase back to NotStart.
                    return;
                }
            }
        }

        // Clamps the index into FIRST_ITEMNO..LAST_ITEMNO before it is used to pick the product ID
        // sent to the store.
        if (itemNo <= ScreenItemMenu.FIRST_ITEMNO)
            itemNo = ScreenItemMenu.FIRST_ITEMNO;
        else if (itemNo >= ScreenItemMenu.LAST_ITEMNO)
            itemNo = ScreenItemMenu.LAST_ITEMNO;

        CaesarPurchase.RequestPurchasing(DataShopInfo.ProductInfoList[itemNo].ProductId, UserStatus.UserId, ScreenItemMenu.APK_NAME);
        NowPhase = ScreenItemMenu.PurchasePhase.ResultWait;
    }

    /// <summary>
    ///
    /// </summary>
    public void PucahseResultWait()
    {
        // While the state is PurchaseStateWait nothing changes, so polling continues on later
        // ExecPurchase calls.
        int result = CaesarPurchase.GetPurchaseState();

        // 結果待ち
        if (result != PurchaseStateWait)
        {
            SetTopCancelButton();

            if (result == PurchaseStateSuccess)
            {
                ExecPurchaseSuccess();
            }
            else if (result == PurchaseStateUserCancel)
            {
                // The NotStart set here is replaced by Finalize at the end of this block. The
                // cancel window's OK button, TappedOKButton, returns the phase to NotStart.
                CreateCancelWindow();
                NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
            }
            else if (result == PurchaseStateUserRestoreCancel)
            {
                isBuyNow = false;
                SetCanSlide(true);
                NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
                EnableScreenBlocker(false);
                return;
            }
            else if (result == PurchaseStateFailed)
            {
                // With the purchase_retry parameter equal to 1, the back button is detached and
                // the phase moves to FailedWindow. Otherwise the phase falls through to Finalize.
                if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1)
                {
                    ResetTopMenuBackButton();
                    NowPhase = ScreenItemMenu.PurchasePhase.FailedWindow;
                    return;
                }
            }
            else
            {
                // Any state code not named above ends the purchase silently and restores scrolling
                // and taps.
                isBuyNow = false;
                SetCanSlide(true);
                NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
                EnableScreenBlocker(false);

                return;
            }
            NowPhase = ScreenItemMenu.PurchasePhase.Finalize;
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void ExecPurchaseSuccess()
    {
        NowPhase = ScreenItemMenu.PurchasePhase.Finalize;

        // 成功したのでサーバー反映。
        if (Toolbox.NetworkManager)
        {
            int num_f = 0;
            int num_p = 0;

            {
                // Both counts stay 0 unless the dev_a debug flag is set, and the update request is
                // sent either way.
                if (Toolbox.DebugManager.Programer["dev_a"].flag)
                {
                    num_f = DataShopInfo.ProductInfoList[itemNo].Num_f;
                    num_p = DataShopInfo.ProductInfoList[itemNo].Num_p;
                }
            }

            Toolbox.NetworkManager.Setup(NetworkManager.Type.ShopUpdateItem);
            Toolbox.NetworkManager.SetParam_ShopUpdateItem(num_f, num_p);
            // CreateSuccessWindow runs as the connection's completion callback and receives its
            // end code.
            Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(CreateSuccessWindow));
        }
        else
        {
            NowPhase = ScreenItemMenu.PurchasePhase.Finalize;
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="endCode"></param>
    public void CreateSuccessWindow(NetworkTaskBase.EndCode endCode)
    {
        // Looks the window up by name, so a second result reuses the open window and resets its
        // buttons instead of stacking another one.
        GameObject Popup_CreateSuccessWindow = GameObject.Find("CreateSuccessWindow");

        if (Popup_CreateSuccessWindow == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateSuccessWindow", panel);

            if (itemBox != null)
            {
                Queue<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new Queue<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_shop_0010");

                button.buttonText = "lbl_btn_0010";
                button.buttonTap = TappedOKButton;

                buttons.Enqueue(button);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttons.ToArray());
                // Assigning a Vector2 keeps x and y and sets z to 0.
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = Popup_CreateSuccessWindow.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }

        // The payment report runs whether the window was new or reused, using the current itemNo.
        ExecArtLtv();
    }

    /// <summary>
    ///
    /// </summary>
    public void CreateCancelWindow()
    {
        GameObject ItemCancelWindow = GameObject.Find("ItemCancelWindow");

        if (ItemCancelWindow == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
            // The new box is kept in itemBox, so TappedOKButton and TappedButtonCancel can destroy
            // it.
            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("ItemCancelWindow", panel);

            if (itemBox != null)
            {
                Queue<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new Queue<MirabexCommonMessageBox.MirabexMessageButtonState>();
                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_shop_0009");

                button.buttonText = "lbl_btn_0010";
                button.buttonTap = TappedOKButton;

                buttons.Enqueue(button);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttons.ToArray());
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = ItemCancelWindow.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    public void CreateFailedWindow()
    {
        GameObject ItemFailedWindow = GameObject.Find("CreateFailedWindow");

        if (ItemFailedWindow == null)
        {
            GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);

            itemBox = MirabexCommonMessageBox.CreateCommonMessageBox("CreateFailedWindow", panel);

            if (itemBox != null)
            {
                Queue<MirabexCommonMessageBox.MirabexMessageButtonState> buttons = new Queue<MirabexCommonMessageBox.MirabexMessageButtonState>();

                MirabexCommonMessageBox.MirabexMessageButtonState button;

                string message = Toolbox.SystemText.Get("lbl_shop_0011");

                button.buttonText = "lbl_btn_0010";
                // Unlike the success and cancel windows, this OK button goes to TappedExistWindow,
                // which either retries or leaves the shop.
                button.buttonTap = TappedExistWindow;

                buttons.Enqueue(button);

                itemBox.SetMessageBoxMessageFromText(message);
                itemBox.SetMessageBoxButtonFromID(buttons.ToArray());
                itemBox.TransformRoot.transform.localPosition = new Vector2(itemBox.TransformRoot.transform.localPosition.x, itemBox.TransformRoot.transform.localPosition.y);
            }
        }
        else
        {
            MirabexCommonMessageBox messageBox = ItemFailedWindow.GetComponent<MirabexCommonMessageBox>();
            if (messageBox != null)
            {
                messageBox.ButtonReset();
            }
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="obj"></param>
    public void TappedOKButton(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // Ends any purchase and closes the popup. It also serves as the close handler of the
        // notice window shown by ShowNoticeWindow.
        NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
        isBuyNow = false;

        if (itemBox != null)
        {
            Destroy(itemBox.gameObject);
        }

        SetCanSlide(true);
        EnableScreenBlocker(false);
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="obj"></param>
    public void TappedExistWindow(GameObject obj, MirabexCommonMessageBox msgBox)
    {
        // With purchase_retry equal to 1, the phase returns to NotStart and the plugin is
        // initialised again so the buyer can retry. Otherwise the purchase is finalised and the
        // screen goes back to the battle-continue view.
        if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1)
            NowPhase = ScreenItemMenu.PurchasePhase.NotStart;
        else
        {
            NowPhase = ScreenItemMenu.PurchasePhase.Finalize;
            isBuyNow = false;
        }

        if (itemBox != null)
        {
            Destroy(itemBox.gameObject);
        }

        if (int.Parse(Static.ServerSystemParam.getParam("purchase_retry")) == 1)
            PurchaseInitialize();
        else
        {
            SetCanSlide(true);
            EnableScreenBlocker(false);
            DestroyItemShopUIPrefabInstance();
            ShowBattleContinue();
        }
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="enable"></param>
    public void EnableScreenBlocker(bool enable)
    {
        // The blocker is a shop part switched on or off as a whole. Nothing happens if it was not
        // created.
        string shopItemName = ScreenBattle.ShopPrefabName.TapBlocker.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetActive(enable);
        }
    }

    /// <summary>
    ///
    /// </summary>
    private void ExecArtLtv()
    {
        string value = DataShopInfo.ProductInfoList[itemNo].Price.ToString();
        int resultsPointId = DataShopInfo.ProductInfoList[itemNo].ResultsPointId;

        // The payment is reported to Partytrack only for products with a nonzero ResultsPointId,
        // as one unit in JPY at the product's price.
        if (resultsPointId != 0)
        {
            string settlement_id = DataShopInfo.ProductInfoList[itemNo].ProductId;
            double cost = DataShopInfo.ProductInfoList[itemNo].Price;

            Partytrack.sendPayment(settlement_id, 1, "JPY", cost);
        }
    }

    /// <summary>
    ///
    /// </summary>
    private void ShowNoticeWindow()
    {
        // The notice opens only when no purchase is running and no popup is open.
        if (NowPhase != ScreenItemMenu.PurchasePhase.NotStart)
        {
            return;
        }

        if (itemBox != null)
        {
            return;
        }

        string shopItemName = ScreenBattle.ShopPrefabName.NewsWindow2.ToString();
        if (ShopPartsRootDictionary.ContainsKey(shopItemName))
        {
            ShopPartsRootDictionary[shopItemName].SetActive(true);

            ShopPartsRootDictionary[shopItemName].SetChildTextId("titleText", "lbl_shop_0012");

            // Looks for the TextScroller among the children of the window's grandparent and
            // refills it with a single label built from sys_msg_0014, 26 points high, 500 units
            // wide, left-aligned, with height resizing to fit the text.
            scroller = ShopPartsRootDictionary[shopItemName].transform.parent.parent.gameObject.GetComponentInChildren<TextScroller>();

            if (scroller != null)
            {
                scroller.DestroyObjects();
                GameObject contents = CreateLabelObject(
                    "body_1",
                    "\n[000000]" + Toolbox.SystemText.Get("sys_msg_0014") + "\n",
                    Color.white,
                    scroller.GetFont(),
                    26,
                    NGUIText.Alignment.Left,
                    UILabel.Overflow.ResizeHeight,
                    500
                );
                scroller.AddObject(contents, contents.GetComponent<UILabel>());
                scroller.Reset();
                contents.transform.localPosition += new Vector3(-10.0f, 0.0f, 0.0f);
            }

            var uiButton = ShopPartsRootDictionary[shopItemName].GetButtonComponent("ButtonClose");
            if (uiButton != null)
            {
                uiButton.OnTapDelegate = TappedOKButton;
            }

            // Hides the page buttons, so the notice always shows as a single page.
            ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("ButtonPrev", false);
            ShopPartsRootDictionary[shopItemName].SetActiveSpecifiedObject("ButtonNext", false);

            // While the notice is open, the back button is detached and list scrolling is off.
            // TappedOKButton turns scrolling back on.
            ResetTopMenuBackButton();
            SetCanSlide(false);
        }
    }
}
