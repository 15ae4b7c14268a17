/*
 * Static helpers that build NGUI objects: anchor roots from a prefab, sprites, clickable sprite
 * buttons, labels and per-sprite border data for an atlas. Each builder attaches its new object
 * under the given parent through GarbezaUIUtility.AddChild and returns null when that fails. The
 * ButtonParam overload builds on the basic button and adds a sized label. For atlas borders,
 * DumpAtlasAppend parses a text asset into a name-to-Rect dictionary, and SetAtlasAppendData
 * copies those values into the matching sprites of the atlas.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GarbezaUIObject
{
    /// <summary>
    /// Input for the ButtonParam overload of CreateSpriteButton; width, height and labelsize are
    /// applied only when label is non-empty.
    /// </summary>
    public struct ButtonParam
    {
        public string name;
        public UIAtlas atlas;
        public string spritename;
        public bool scaler;
        public int width;
        public int height;
        public UISprite.Type type;
        public string label;
        public int labelsize;
    }

	public static GameObject CreateAnchorRoot(string name, GameObject parent = null)
	{
		GameObject anchorRoot = null;

		// Loads the prefab on every call. If the resource is missing, the method returns null and
		// creates nothing.
		GameObject prefab = (GameObject)Resources.Load("Prefabs/UI_AnchorRoot");
		if(prefab != null)
		{
			anchorRoot = GarbezaUIUtility.AddChild(parent, prefab);
			anchorRoot.name = name;
			// Copies the parent's layer onto the new root and all its descendants; without a
			// parent, the prefab's own layers stay.
			if(parent != null)
			{
				GarbezaUIUtility.SetLayerRecursively(anchorRoot, parent.layer);
			}
		}

		return(anchorRoot);
	}

    public static GameObject CreateSpriteObject(string name, UIAtlas atlas, string sprite, bool scaler = true, GameObject parent = null, UISprite.Type type = UISprite.Type.Simple)
    {
        GameObject obj = null;
        
        obj = GarbezaUIUtility.AddChild(parent, null);

        if (obj == null)
        {
            return(null);
        }

        obj.name = name;
        UISprite uiSprite = obj.AddComponent<UISprite>();
        uiSprite.atlas = atlas;
        uiSprite.spriteName = sprite;
        uiSprite.type = type;
        // Runs after atlas and spriteName are set, because it sizes the widget to that sprite's
        // pixel size.
        uiSprite.MakePixelPerfect();
        if(scaler)
        {
            obj.AddComponent<GarbezaUIScaler>();
        }

        return (obj);
    }

    /// <summary>
    /// ボタンオブジェクトを作成する.
    /// </summary>
    /// <param name="name">the name.</param>
    /// <param name="atlas">the atlas.</param>
    /// <param name="sprite">the sprite.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="type">The type.</param>
    /// <param name="receiver">The receiver, parent GameObject is null.</param>
    /// <param name="method">The method.</param>
    /// <returns>GameObject.</returns>
    public static GameObject CreateSpriteButton(string name, UIAtlas atlas, string sprite, bool scaler = true, GameObject parent = null, UISprite.Type type = UISprite.Type.Simple,
        MonoBehaviour receiver = null, string method = "")
    {
        GameObject obj = null;
		GameObject uiSprite = null;

        // The returned object is an empty parent. Its child sprite, named name plus "_button",
        // carries the visuals, collider and click triggers.
        obj = GarbezaUIUtility.AddChild(parent, null);

        if(obj == null)
        {
            return(null);
        }

        obj.name = name;

		// The child gets no scaler, so the scaler requested by the caller sits only on the parent.
		uiSprite = CreateSpriteObject(name + "_button", atlas, sprite, false, obj, type);
        if(uiSprite == null)
        {
            return null;
        }

        if(scaler)
        {
            obj.AddComponent<GarbezaUIScaler>();
        }

		UISprite tempBtn = uiSprite.GetComponent<UISprite>();
		if(tempBtn == null)
		{
			// Destroying the parent also removes the child sprite created above.
			Object.Destroy(obj);
			return(null);
		}

		// A collider lets NGUI deliver clicks. autoResizeBoxCollider keeps it matching the sprite
		// size, and ResizeCollider fits it now.
		uiSprite.AddComponent<BoxCollider>();
		tempBtn.autoResizeBoxCollider = true;
		tempBtn.ResizeCollider();

		GarbezaUICommonButton commonBtn = uiSprite.AddComponent<GarbezaUICommonButton>();

        UIEventTrigger trigger = uiSprite.AddComponent<UIEventTrigger>();
        if (trigger != null)
        {
            // The receiver's delegate is added before the common button's OnClick, so NGUI invokes
            // the receiver first on each click.
            EventDelegate Eventdelegates = new EventDelegate();
            Eventdelegates.target = receiver;
            Eventdelegates.methodName = method;
            trigger.onClick.Add(Eventdelegates);

			trigger.onClick.Add(new EventDelegate(commonBtn, "OnClick"));
        }

        return(obj);
    }


    public static GameObject CreateSpriteButton(GarbezaUIObject.ButtonParam btnParam, GameObject parent = null, MonoBehaviour receiver = null, string method = "")
    {
        GameObject button = CreateSpriteButton(btnParam.name, btnParam.atlas, btnParam.spritename, btnParam.scaler, parent, btnParam.type, receiver, method);

        // Without a label, the width and height in btnParam are not applied, and the sprite keeps
        // its pixel-perfect size.
        if (button != null &&
            !string.IsNullOrEmpty(btnParam.label))
        {
            // Finds the child "_button" sprite, since the parent built above has no UISprite of
            // its own.
            UISprite tempSprite = button.GetComponentInChildren<UISprite>();
            if (tempSprite != null)
            {
                tempSprite.width = btnParam.width;
                tempSprite.height = btnParam.height;

                GameObject uiLabel = GarbezaUIUtility.AddChild(tempSprite.gameObject, (GameObject)Resources.Load("Prefabs/UI_Label"));
                UILabel label = uiLabel.GetComponent<UILabel>();
                if (label != null)
                {
                    label.name = btnParam.name + "_label";
                    label.text = btnParam.label;
                    // Drawn one depth above the sprite so the text sits over it. The height equals
                    // the font size, giving one line as wide as the button.
                    label.depth = tempSprite.depth + 1;
                    label.fontSize = btnParam.labelsize;

                    label.width = tempSprite.width;
                    label.height = label.fontSize;
                }
            }
        }
        return (button);
    }

	/// <summary>
	/// fontPath is a Resources path to either an NGUI UIFont or a Unity Font; systemID is passed to
	/// GarbezaUIText.
	/// </summary>
	public struct LabelParam
	{
        public string name;
		public string systemID;
		public int fontsize;
		public Color color;
		public string fontPath;
		public UILabel.Overflow overflowMethod;
	}
	public static GameObject CreateLabel(GarbezaUIObject.LabelParam param, GameObject parent = null, bool scaler = false)
	{
		GameObject obj = null;
		UIFont bitmapFont = null;
		Font truetypeFont = null;

        obj = GarbezaUIUtility.AddChild(parent, null);

        if (obj == null)
        {
            return(null);
        }

        obj.name = param.name;

		Object res = Resources.Load(param.fontPath);
		// Matches the exact loaded type, so subclasses are not accepted. A missing or other
		// resource leaves both fonts null.
		if(res != null && res.GetType() == typeof(UIFont))
		{
			bitmapFont = (UIFont)Resources.Load(param.fontPath);
			truetypeFont = null;
		}
		else if(res != null && res.GetType() == typeof(Font))
		{
			bitmapFont = null;
            truetypeFont = (Font)Resources.Load(param.fontPath);
		}

        GarbezaUIText uiText = obj.AddComponent<GarbezaUIText>();
		uiText.TextColor = param.color;
		uiText.SystemID = param.systemID;
		uiText.Size = param.fontsize;
		uiText.BitmapFont = bitmapFont;
        uiText.TruetypeFont = truetypeFont;

		UILabel tempLabel = obj.GetComponent<UILabel>();
		if(tempLabel != null)
		{
			tempLabel.overflowMethod = param.overflowMethod;
			// Runs only when GarbezaUIText has added a UILabel, so the overflow mode is set
			// before the parameters are applied.
			uiText.UpdateParam(false);
		}

        // Unlike the sprite builders, a label gets no scaler unless asked.
        if(scaler)
        {
            obj.AddComponent<GarbezaUIScaler>();
        }

        return (obj);
    }

    /// <summary>
    /// Applies border data from a fixed test text resource to a fixed test atlas, and does nothing
    /// when either resource is missing.
    /// </summary>
    public static void SetDebugAtlasAppend()
    {
        GameObject atlas_obj = (GameObject)Resources.Load("TestData/HoshinoTestAtlas");
        if (atlas_obj != null)
        {
            UIAtlas atlasData = atlas_obj.GetComponent<UIAtlas>();
            if (atlasData != null)
            {
                SetAtlasAppendData(atlasData, "TestData/HoshinoTestAtlasJsonAppend");
            }
        }
    }

    /// <summary>
    /// The parsed Rect carries borders as x left, y top, width right, height bottom. Sprites absent
    /// from the text keep their borders, and names with no sprite are ignored. With a missing
    /// asset, parsing returns false, the dictionary stays empty and the atlas is left unchanged.
    /// </summary>
    public static bool SetAtlasAppendData(UIAtlas atlasData, string appendTextPath)
    {
        bool bRet;
        Dictionary<string, Rect> appendList = new Dictionary<string, Rect>();

        TextAsset appendText = null;
        appendText = Resources.Load(appendTextPath) as TextAsset;

        bRet = DumpAtlasAppend(appendText, appendList);

        foreach (UISpriteData spriteData in atlasData.spriteList)
        {
            if (appendList.ContainsKey(spriteData.name))
            {
                Rect AppendBorder;
                appendList.TryGetValue(spriteData.name, out AppendBorder);

                spriteData.borderLeft = (int)AppendBorder.x;
                spriteData.borderTop = (int)AppendBorder.y;
                spriteData.borderRight = (int)AppendBorder.width;
                spriteData.borderBottom = (int)AppendBorder.height;
            };
        }

        return bRet;
    }

    /// <summary>
    /// Unlike the path overload, returns false before touching the atlas when the asset is null.
    /// </summary>
    public static bool SetAtlasAppendData(UIAtlas atlasData, TextAsset appendTextasset)
    {
        bool bRet;
        Dictionary<string, Rect> appendList = new Dictionary<string, Rect>();

        if (appendTextasset == null)
        {
            return false;
        }

        bRet = DumpAtlasAppend(appendTextasset, appendList);

        foreach (UISpriteData spriteData in atlasData.spriteList)
        {
            if (appendList.ContainsKey(spriteData.name))
            {
                Rect AppendBorder;
                appendList.TryGetValue(spriteData.name, out AppendBorder);

                spriteData.borderLeft = (int)AppendBorder.x;
                spriteData.borderTop = (int)AppendBorder.y;
                spriteData.borderRight = (int)AppendBorder.width;
                spriteData.borderBottom = (int)AppendBorder.height;
            };
        }

        return bRet;
    }

    /// <summary>
    /// Each line is "name,left,top,right,bottom", for example "btn,4,6,4,6", which gives left 4,
    /// top 6, right 4, bottom 6. Lines are split on CRLF or plain LF line ends.
    /// </summary>
    public static bool DumpAtlasAppend(TextAsset append, Dictionary<string, Rect> appendList)
    {
        string[] spritesString;
        // Divisor for every border value; at 1, integer division leaves values unchanged.
        int reso = 1;

        if (append == null)
        {
            return false;
        }
        if (appendList == null)
        {
            return false;
        }

        // Clears the caller's dictionary so results from an earlier parse do not mix in.
        appendList.Clear();

        spritesString = append.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (string eachSprite in spritesString)
        {
            // Fields after the name fill the four borders in order, and missing ones stay 0. For
            // example, "btn,4,6" gives right and bottom 0. More than four numbers throws
            // IndexOutOfRangeException, a non-number throws FormatException, and a repeated name
            // throws from Dictionary.Add.
            string[] spriteData = eachSprite.Split(',');
            int[] array = new int[4];

            for (int i = 1; i < spriteData.Length; i++)
            {
                array[i - 1] = int.Parse(spriteData[i]);
            }

            appendList.Add(spriteData[0], new Rect(array[0] / reso, array[1] / reso, array[2] / reso, array[3] / reso));
        }

        return true;
    }

}
