/*
 * Runs a screen where the player types a user name. FuncInitialize clears old input, builds the
 * input prefab, then registers every parts root found on the screen's attached objects into
 * PartsRootDictionary under string keys. With those roots in place, it finds the text label,
 * creates an input field whose callbacks copy the typed text into inputText, and hooks the OK
 * button. Tapping OK processes that text; if it is non-empty and the input root exists, the UI is
 * torn down, the name is stored in UserStatus and the next screen is requested.
 */
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;
using UnityEngine;

public class ScreenNameEntry : ScreenControllerBase
{
    /// <summary>
    /// Both sources share one key space: the input prefab is looked up by the InputUsename enum
    /// name, and attached objects are added under their config keys.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary =
            new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// Holds the parameter table for each prefab to build; InputUsename gets an empty table.
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo =
            new Dictionary<PrefabName, Dictionary<string, float>>();

    private const string SCREEN_NAME = "ScreenNameEntry";
    GarbezaUIParts inputTextLabel = null;
    /// <summary>
    /// Holds the latest text from the input callbacks, which TappedOkButton reads.
    /// </summary>
    private string inputText = string.Empty;
    public enum AttachedPrefabName
    {
        HomeBg,
    }

    public enum PrefabName
    {
        InputUsename,
    }
    /// <summary>
    /// This uses Add, so calling it a second time before DestroyUIPrefabInstance resets the table
    /// throws on the duplicate key.
    /// </summary>
    public void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(PrefabName.InputUsename, new Dictionary<string, float>());
    }

    public override bool FuncInitialize()
    {
        Toolbox.ScreenSlideManager.IsSlide = false;
        // Clears the fields first so a re-entered screen does not keep the previous name or label.
        inputText = string.Empty;
        inputTextLabel = null;
        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();
        // If the prefab was not registered, inputTextLabel stays null and ShowInputBox then
        // creates no input field.
        string key = PrefabName.InputUsename.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            inputTextLabel = PartsRootDictionary[key].GetUIParts("inputText");
        }
        ShowInputBox();
        SetUserNameButton();
        return true;
    }

    public void CreateUIPrefabInstance()
    {
        SetPrefabInitParams();
        PrefabName[] prefabArray = PartsRootInitInfo.Keys.ToArray();
        foreach (PrefabName p in prefabArray)
        {
            string prefabName = p.ToString();
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[p], PartsRootDictionary, false);
        }
    }
    public void DestroyUIPrefabInstance()
    {
        foreach (var pair in PartsRootDictionary)
        {
            pair.Value.DestroyUIObject();
        }
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    }
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // Looks up the scene object named "ScreenNameEntry_screen"; if it is absent, no attached
        // roots are registered.
        GameObject screenAttached = GameObject.Find(SCREEN_NAME + "_screen");
        if (null != screenAttached)
        {
            GarbezaSceneConfig config = screenAttached.GetComponent<GarbezaSceneConfig>();
            if (config != null)
            {
                foreach (var obj in config.objLists)
                {
                    Transform Root = GarbezaUIUtility.FindChildRecursively(obj.Value.transform, "PartsRoot");
                    if (Root != null)
                    {
                        MirabexUIPartsRootManager partsRoot = Root.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRoot != null)
                        {
                            //パーツルートを一度、初期化(ローカル変数に取り込み)
                            partsRoot.StartUpInit(true);
                            // Add throws if the key is already present, for example an attached
                            // object keyed "InputUsename".
                            PartsRootDictionary.Add(obj.Key, partsRoot);
                        }
                    }
                }
            }
        }
    }
    // ボックス生成
    public void ShowInputBox()
    {
        string key = PrefabName.InputUsename.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            PartsRootDictionary[key].SetActive(true);
            if (inputTextLabel != null)
            {
                GameObject input = GarbezaUIParts.CreateInput(inputTextLabel.gameObject);
                if (input != null)
                {
                    GarbezaUIInput garbezaInput = input.GetComponent<GarbezaUIInput>();
                    if (garbezaInput != null)
                    {
                        inputTextLabel.Label.Label.multiLine = false;
                        // The same method serves both callbacks, so inputText always follows the
                        // field's latest value.
                        garbezaInput.SetInputParam(
                            string.Empty,
                            this.UsernameFromInputText,
                            this.UsernameFromInputText,
                            12);
                    }
                }
            }
        }
    }
    public void UsernameFromInputText(string text)
    {
        inputText = text;
    }

    public void SetUserNameButton()
    {
        string key = PrefabName.InputUsename.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("ButtonOk");
            if (button != null)
            {
                button.OnTapDelegate = this.TappedOkButton;
            }
        }
    }
    public void TappedOkButton(GameObject gameObject)
    {
        string key = PrefabName.InputUsename.ToString();
        // ハイフンだけは通過してしまう対応
        inputText = MirabexStringUtility.Hyphenation(inputText);
        // The check uses the text after Hyphenation, so input reduced to an empty string does
        // nothing and the screen stays.
        if (PartsRootDictionary.ContainsKey(key) && inputText != string.Empty)
        {
            // Tears the UI down before changing screens; this also replaces both dictionaries, so
            // a later FuncInitialize can rebuild them without duplicate-key errors.
            DestroyUIPrefabInstance();
            UserStatus.UserName = inputText;
            Toolbox.UIManager.SetNextScreen("ScreenSelectNewChara", null, null, true, false);

        }
    }
}
