/*
 * Draws a card icon from a SpriteStudio animation whose Chara, Frame, Attr, BG and badge parts
 * point at rectangles looked up by name in one shared MirabexBundleIconManager. Init finds or adds
 * the loader and manager on the GameSystem object. SetIcon waits in a coroutine for the manager to
 * finish initialising, while SetIconDirect gives up at once; both attach the sprite and then draw
 * every part. While the object is inactive, the part setters only record their values, and Update
 * reapplies them later. Each icon tracks its badge name and its gray materials, and the materials
 * are destroyed when replaced and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;
using UnityEngine;






public class MirabexBundleIconSprite : MonoBehaviour
{
	/// <summary>
	/// Chooses which text SetIconFromCharacter writes into the label under the icon; None writes no
	/// label.
	/// </summary>
	public enum IconLabelTextType
	{
		None,
		Lv,
		charaId,
		hitPoint,
		attack,
		speed,
		luck
	}

	/// <summary>
	/// Icon sizes, handed to SetIconFromCharacter as its render offset: 0 keeps the default queue.
	/// </summary>
	public static class IconSize
	{
		public const int Size120 = 0;
	}

	/// <summary>
	/// Static and shared by every icon; once Init has set it, later Init calls return at once.
	/// </summary>
	private static MirabexBundleIconManager iconMngr;

	private GarbezaUIParts spIcon;

	private SsSprite iconSprite;

	private static GarbezaAssetBundleLoader bundleMngr = null;

	/// <summary>
	/// Set when a setter runs while the object is inactive in the hierarchy; Update then calls
	/// UpdateAllParts to draw the stored values.
	/// </summary>
	private bool delayedUpdate;

	/// <summary>
	/// Starts at 1, like attr; the dummy path and SetDummy reset both to 0.
	/// </summary>
	private int frame = 1;

	private int chara;

	private int attr = 1;

	private bool badge;

	private bool gray;

	private GarbezaUIParts iconString;

	private Material iconCharaMaterial;

	/// <summary>
	/// Materials returned by SetSSAnimColor for graying; SetGray and SetGrayAll destroy the
	/// previous list before storing a new one, and OnDestroy destroys the last one.
	/// </summary>
	private Dictionary<string, Material> mChangeMaterialList;

	private static Dictionary<string, int> tg;

	/// <summary>
	/// Name of the badge last shown by a Show...Badge method. It is empty when none is shown, and
	/// GetNextBadgeType reads it.
	/// </summary>
	private string strCurrentNewBadge = string.Empty;

	public int CharaID
	{
		get
		{
			return chara;
		}
	}

	public int FrameID
	{
		get
		{
			return frame;
		}
	}

	public int AttrID
	{
		get
		{
			return attr;
		}
	}

	public bool Badge
	{
		get
		{
			return badge;
		}
	}

	public bool Gray
	{
		get
		{
			return gray;
		}
	}

	/// <summary>
	/// Each icon runs Init in Awake, so the shared manager exists before any SetIcon call that
	/// needs it.
	/// </summary>
	private void Awake()
	{
		Init();
	}

	private void Update()
	{
		if (delayedUpdate)
		{
			UpdateAllParts();
		}
	}

	private void OnDestroy()
	{
		if (iconCharaMaterial != null)
		{
			UnityEngine.Object.Destroy(iconCharaMaterial);
		}
		SpriteStudioAnimUtility.DestroyMaterialList(mChangeMaterialList);
	}

	/// <summary>
	/// Returns true at once if the manager exists. Otherwise it looks for an object named
	/// GameSystem and adds the loader, then the icon manager, to it where absent. If GameSystem is
	/// missing and no loader is cached, it returns false and the manager stays null.
	/// </summary>
	public static bool Init()
	{
		if (iconMngr != null)
		{
			return true;
		}
		GameObject gameObject = GameObject.Find("GameSystem");
		if (gameObject != null)
		{
			bundleMngr = gameObject.GetComponent<GarbezaAssetBundleLoader>();
			if (bundleMngr == null)
			{
				bundleMngr = gameObject.AddComponent<GarbezaAssetBundleLoader>();
			}
		}
		if (bundleMngr != null)
		{
			iconMngr = bundleMngr.gameObject.GetComponent<MirabexBundleIconManager>();
			if (iconMngr == null)
			{
				iconMngr = bundleMngr.gameObject.AddComponent<MirabexBundleIconManager>();
			}
		}
		return iconMngr != null;
	}

	public static MirabexBundleIconManager SetupMirabexBundleIconManager()
	{
		if (iconMngr != null)
		{
			return iconMngr;
		}
		if (Init())
		{
			return iconMngr;
		}
		return null;
	}

	/// <summary>
	/// Adds this component to the object built by CreateSSAnim; call SetIcon afterwards to load the
	/// picture.
	/// </summary>
	public static MirabexBundleIconSprite CreateBundleIconParts(string newPartsName, Vector3 position, Vector3 scale, GameObject parent)
	{
		GameObject obj = GarbezaUIParts.CreateSSAnim(parent);
		obj.name = newPartsName;
		obj.transform.localPosition = position;
		obj.transform.localScale = scale;
		return obj.AddComponent<MirabexBundleIconSprite>();
	}

	public void SetIcon(int id, Action delegate_func = null, int renderOffset = 0, bool dummy = false)
	{
		// Zero-pads the id to five digits, so id 42 becomes "cardicon_00042".
		string iconName = string.Format("cardicon_{0:D5}", id);
		SetIcon(iconName, delegate_func, renderOffset, dummy);
	}

	public void SetIcon(string iconName, Action delegate_func = null, int renderOffset = 0, bool dummy = false)
	{
		// The icon appears on a later frame, once the manager has initialised; nothing happens if
		// Init never found the manager.
		StartCoroutine(SetIconSprite(iconName, delegate_func, renderOffset, dummy));
	}

	public bool SetIconDirect(int id, Action delegate_func = null, int renderOffset = 0, bool dummy = false)
	{
		string iconName = string.Format("cardicon_{0:D5}", id);
		return SetIconDirect(iconName, delegate_func, renderOffset, dummy);
	}

	/// <summary>
	/// Synchronous form of SetIconSprite. It returns false instead of waiting when the manager is
	/// not ready, and true after the parts are drawn and the callback has run.
	/// </summary>
	public bool SetIconDirect(string iconName, Action delegate_func = null, int renderOffset = 0, bool dummy = false)
	{
		if (iconMngr == null)
		{
			return false;
		}
		if (!iconMngr.IsInit)
		{
			return false;
		}
		spIcon = base.gameObject.GetComponent<GarbezaUIParts>();
		if (spIcon == null)
		{
			return false;
		}
		if (spIcon.Type != GarbezaUIParts.PartsType.SsAnim)
		{
			return false;
		}
		// Zero keeps the default render queue; any other value moves the part to that queue.
		if (renderOffset != 0)
		{
			spIcon.UseSpecialRenderQueue = true;
			spIcon.SpecialRenderQueue = renderOffset;
		}
		SsAnimation ssAnimation = Resources.Load("UI/SsAnim/AnimData/mirabexicon_ssa") as SsAnimation;
		if (ssAnimation != null)
		{
			// The SsSprite component is added on the first call and reused on later calls.
			if (iconSprite == null)
			{
				iconSprite = spIcon.gameObject.AddComponent<SsSprite>();
			}
			iconSprite.Animation = ssAnimation;
			iconSprite.PlayAtStart = false;
			spIcon.SetSsAnim(iconSprite);
			iconSprite.Pause();
		}
		if (spIcon.SsAnim == null)
		{
			return false;
		}
		// Only the text after the prefix is kept; a name without that prefix must already be
		// numeric, or int.Parse throws.
		string text = iconName.Replace("cardicon_", string.Empty);
		// Dummy mode draws entry 0 of the Chara, Frame and Attr parts.
		if (dummy)
		{
			text = "0";
			frame = 0;
			attr = 0;
		}
		SetChara(int.Parse(text));
		UpdateAllParts();
		if (delegate_func != null)
		{
			delegate_func();
		}
		return true;
	}

	private IEnumerator SetIconSprite(string iconName, Action delegate_func, int renderOffset = 0, bool dummy = false)
	{
		if (iconMngr == null)
		{
			yield break;
		}
		// Polls once per frame until the shared manager reports IsInit.
		while (!iconMngr.IsInit)
		{
			yield return 0;
		}
		spIcon = base.gameObject.GetComponent<GarbezaUIParts>();
		if (spIcon == null)
		{
			yield break;
		}
		if (spIcon.Type != GarbezaUIParts.PartsType.SsAnim)
		{
			yield break;
		}
		if (renderOffset != 0)
		{
			spIcon.UseSpecialRenderQueue = true;
			spIcon.SpecialRenderQueue = renderOffset;
		}
		SsAnimation ssAnimation = Resources.Load("UI/SsAnim/AnimData/mirabexicon_ssa") as SsAnimation;
		if (ssAnimation != null)
		{
			if (iconSprite == null)
			{
				iconSprite = spIcon.gameObject.AddComponent<SsSprite>();
			}
			iconSprite.Animation = ssAnimation;
			iconSprite.PlayAtStart = false;
			spIcon.SetSsAnim(iconSprite);
			iconSprite.Pause();
		}
		if (spIcon.SsAnim == null)
		{
			yield break;
		}
		string iconID = iconName.Replace("cardicon_", string.Empty);
		if (dummy)
		{
			iconID = "0";
			frame = 0;
			attr = 0;
		}
		SetChara(int.Parse(iconID));
		UpdateAllParts();
		if (delegate_func != null)
		{
			delegate_func();
		}
	}

	/// <summary>
	/// The flag is cleared first; a setter that still finds the object inactive sets it again.
	/// </summary>
	private void UpdateAllParts()
	{
		delayedUpdate = false;
		SetChara(chara);
		SetFrame(frame);
		SetAttr(attr);
	}

	public void SetChara(int param)
	{
		string text = string.Format("cardicon_{0:D5}", param);
		// While inactive, only the id is recorded, and the rect lookup waits for the next Update.
		if (!base.gameObject.activeInHierarchy)
		{
			delayedUpdate = true;
			chara = param;
			return;
		}
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		// The four integers are passed in order to SetSSUVRect; null means the name has no icon,
		// and the part keeps its old picture.
		int[] iconCharaRect = iconMngr.GetIconCharaRect(text);
		if (iconCharaRect != null)
		{
			SsPart part = iconSprite.GetPart("Chara");
			Texture2D iconTexture = iconMngr.GetIconTexture();
			if (part != null && iconTexture != null)
			{
				// The sprite keeps one copy per texture, so a repeated call gets the same material
				// back; it is destroyed in OnDestroy.
				iconCharaMaterial = SpriteStudioAnimUtility.SetSSAnimPartTexture(part, iconTexture);
				SpriteStudioAnimUtility.SetSSUVRect(part, iconCharaRect[0], iconCharaRect[1], iconCharaRect[2], iconCharaRect[3], true);
				chara = param;
			}
		}
	}

	public void SetFrame(int param)
	{
		// The rect name is built from the number, so param 3 looks up "frame_rare3".
		string text = "frame_rare" + param;
		if (!base.gameObject.activeInHierarchy)
		{
			delayedUpdate = true;
			frame = param;
			return;
		}
		// Only 0 to 6 are drawn; other values are ignored when active, though the inactive branch
		// above still stores them.
		if (param < 0 || param > 6)
		{
			return;
		}
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		int[] spriteRect = iconMngr.GetSpriteRect(text);
		if (spriteRect != null)
		{
			SsPart part = iconSprite.GetPart("Frame");
			if (part != null)
			{
				SpriteStudioAnimUtility.SetSSUVRect(part, spriteRect[0], spriteRect[1], spriteRect[2], spriteRect[3], true);
				frame = param;
			}
		}
	}

	public void SetAttr(AttributeId attr)
	{
		SetAttr((int)attr);
	}

	public void SetAttr(int param)
	{
		// Param 2 uses "attr2" for the Attr part and "bg_attr2" for the BG part, and the range
		// check below allows 0 to 5; both rects must exist or neither part changes.
		string text = "attr" + param;
		if (!base.gameObject.activeInHierarchy)
		{
			delayedUpdate = true;
			attr = param;
			return;
		}
		string text2 = "bg_attr" + param;
		if (param < 0 || param > 5)
		{
			return;
		}
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		int[] spriteRect = iconMngr.GetSpriteRect(text);
		int[] spriteRect2 = iconMngr.GetSpriteRect(text2);
		if (spriteRect != null && spriteRect2 != null)
		{
			SsPart part = iconSprite.GetPart("Attr");
			if (part != null)
			{
				SpriteStudioAnimUtility.SetSSUVRect(part, spriteRect[0], spriteRect[1], spriteRect[2], spriteRect[3], true);
			}
			part = iconSprite.GetPart("BG");
			if (part != null)
			{
				SpriteStudioAnimUtility.SetSSUVRect(part, spriteRect2[0], spriteRect2[1], spriteRect2[2], spriteRect2[3], true);
			}
			this.attr = param;
		}
	}

	public void ShowBadge(bool show)
	{
		string name = "badge";
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		int[] spriteRect = iconMngr.GetSpriteRect(name);
		if (spriteRect != null)
		{
			SsPart part = iconSprite.GetPart("Badge");
			if (part != null)
			{
				part.SetPartsFixedHide(show);
				iconSprite.UpdateAlways(true);
				badge = show;
			}
		}
	}

	public void SetGray(bool flag)
	{
		// Only the Frame and Badge parts are recoloured here; SetGrayAll passes null instead of
		// this list.
		string[] gray_list = new string[2] { "Frame", "Badge" };
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		// The old materials are destroyed before new ones are made, so repeated calls do not pile
		// up copies.
		SpriteStudioAnimUtility.DestroyMaterialList(mChangeMaterialList);
		Color color = ((!flag) ? Color.white : Color.gray);
		mChangeMaterialList = SpriteStudioAnimUtility.SetSSAnimColor(iconSprite, color, gray_list);
		gray = flag;
	}

	public void SetGrayAll(bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		SpriteStudioAnimUtility.DestroyMaterialList(mChangeMaterialList);
		Color color = ((!flag) ? Color.white : Color.gray);
		mChangeMaterialList = SpriteStudioAnimUtility.SetSSAnimColor(iconSprite, color, null);
		gray = flag;
	}

	public void SetDummy()
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		// Draws entry 0 of all three parts, as SetIcon does with dummy set.
		chara = 0;
		frame = 0;
		attr = 0;
		UpdateAllParts();
	}

	public void SetIconString(string text)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		if (iconString == null)
		{
			// On first use the label is created from the IconLabel prefab at offset (0, -36, -1)
			// under the icon and reused afterwards.
			GameObject original = Resources.Load("UI/Common/IconLabel") as GameObject;
			if (original != null)
			{
				GameObject gameObject = GarbezaUIUtility.AddChild(base.gameObject, original);
				gameObject.transform.localPosition = new Vector3(0f, -36f, -1f);
				iconString = gameObject.GetComponent<GarbezaUIParts>();
				gameObject.name = "iconlabel";
			}
		}
		// The label uses the queue one above the icon, so it draws after it when a special queue
		// is in use.
		if (spIcon.UseSpecialRenderQueue)
		{
			iconString.UseSpecialRenderQueue = true;
			iconString.SpecialRenderQueue = spIcon.SpecialRenderQueue + 1;
		}
		if (!(iconString.Label == null))
		{
			iconString.Label.Text = text;
		}
	}

	public bool IsIconString()
	{
		return iconString != null;
	}

	public void RemoveIconString()
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		if (iconString == null)
		{
			return;
		}
		// Destroys the label object; the next SetIconString creates a new one from the prefab.
		GarbezaUIUtility.SafeDestroy(iconString.gameObject);
		iconString = null;
	}

	public void SetIconStringColor(Color color)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		if (iconString == null)
		{
			return;
		}
		iconString.Label.TextColor = color;
	}

	public void SetIconFromCharacter(Character chara, IconLabelTextType labelType = IconLabelTextType.Lv, Action delegate_func = null, int renderOffset = 0, bool dummy = false)
	{
		// Reads the static parameters for the character's CharaId: the icon comes from its
		// resource id, the frame from its rarity and the attribute from its attribute id.
		int g_resId = Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara.CharaId].ResourceIdInt();
		RarityId rarityId = Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara.CharaId].RarityId;
		AttributeId attributeId = Mirabex.Data.Static.CharacterParamList.List[(CharaId)chara.CharaId].AttributeId;
		// SetIcon finishes on a later frame, so SetFrame and SetAttr run before it. They draw now
		// only if the sprite already exists; otherwise UpdateAllParts inside the coroutine draws
		// the stored values.
		SetIcon(g_resId, delegate_func, renderOffset, dummy);
		SetFrame((int)rarityId);
		SetAttr((int)attributeId);
		// Stored directly because SetFrame and SetAttr keep the value only when the sprite and
		// rects are ready.
		frame = (int)rarityId;
		attr = (int)attributeId;
		switch (labelType)
		{
		case IconLabelTextType.Lv:
		{
			// If the rarity's max level is 50, level 50 or more shows "LvMAX" in colour (1, 0.75,
			// 0.5), and level 12 shows "Lv12" in white.
			int maxLevel = Mirabex.Data.Static.GetMaxLevel(rarityId);
			if (chara.Level >= maxLevel)
			{
				SetIconString("LvMAX");
				SetIconStringColor(new Color(1f, 0.75f, 0.5f));
			}
			else
			{
				SetIconString("Lv" + chara.Level);
				SetIconStringColor(Color.white);
			}
			break;
		}
		case IconLabelTextType.charaId:
			SetIconString("No." + chara.CharaId);
			break;
		case IconLabelTextType.hitPoint:
			// Stat labels show the base value plus its bonus; speed is formatted with one decimal,
			// so 12.34 shows as "12.3".
			SetIconString((chara.HitPoint + chara.HitPointBonusPoint).ToString());
			break;
		case IconLabelTextType.attack:
			SetIconString((chara.AttackPoint + chara.AttackBonusPoint).ToString());
			break;
		case IconLabelTextType.speed:
			SetIconString((chara.SpeedPoint + chara.SpeedBonusPoint).ToString("f1"));
			break;
		case IconLabelTextType.luck:
			SetIconString("運" + (chara.LuckPoint + chara.LuckBonusPoint));
			break;
		}
	}

	/// <summary>
	/// Each Show...Badge method records its badge name and then draws it through SetNewBadge.
	/// </summary>
	public void ShowNewBadge(bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		strCurrentNewBadge = "badge_new";
		SetNewBadge("badge_new", flag);
	}

	public void ShowLockBadge(bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		strCurrentNewBadge = "badge_lock";
		SetNewBadge("badge_lock", flag);
	}

	public void ShowSiyouchuBadge(bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		strCurrentNewBadge = "badge_siyouchu";
		SetNewBadge("badge_siyouchu", flag);
	}

	public void ShowTaishouBadge(bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		strCurrentNewBadge = "badge_taishou";
		SetNewBadge("badge_taishou", flag);
	}

	public string GetCurrentBadgeName()
	{
		return strCurrentNewBadge;
	}

	private void SetNewBadge(string strName, bool flag)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		int[] spriteRect = iconMngr.GetSpriteRect(strName);
		if (spriteRect != null)
		{
			// Every badge type is drawn on the part named badge_new with a different UV rect, so
			// showing one badge replaces another.
			SsPart part = iconSprite.GetPart("badge_new");
			if (part != null)
			{
				SpriteStudioAnimUtility.SetSSUVRect(part, spriteRect[0], spriteRect[1], spriteRect[2], spriteRect[3], true);
				part.SetPartsFixedHide(flag);
				iconSprite.UpdateAlways(true);
			}
		}
		// Passing false clears the recorded name even when the rect lookup failed, so
		// GetNextBadgeType starts again at badge_new.
		if (!flag)
		{
			strCurrentNewBadge = string.Empty;
		}
	}

	public int GetIconListNum()
	{
		if (iconMngr == null)
		{
			return 0;
		}
		return iconMngr.GetIconCharaNum();
	}

	/// <summary>
	/// Turns a table index into an icon name through the manager and draws it like SetChara; the
	/// name "cardicon_00042" stores chara 42.
	/// </summary>
	public void SetCharaFromTableID(int id)
	{
		if (iconMngr == null)
		{
			return;
		}
		if (iconSprite == null)
		{
			return;
		}
		string iconName = iconMngr.GetIconName(id);
		int value = int.Parse(iconName.Replace("cardicon_", string.Empty));
		if (!base.gameObject.activeInHierarchy)
		{
			delayedUpdate = true;
			chara = value;
			return;
		}
		int[] iconCharaRect = iconMngr.GetIconCharaRect(iconName);
		if (iconCharaRect != null)
		{
			SsPart part = iconSprite.GetPart("Chara");
			Texture2D iconTexture = iconMngr.GetIconTexture();
			if (part != null && iconTexture != null)
			{
				iconCharaMaterial = SpriteStudioAnimUtility.SetSSAnimPartTexture(part, iconTexture);
				SpriteStudioAnimUtility.SetSSUVRect(part, iconCharaRect[0], iconCharaRect[1], iconCharaRect[2], iconCharaRect[3], true);
				chara = value;
			}
		}
	}

	public int GetCharaTableID()
	{
		if (iconMngr == null)
		{
			return 0;
		}
		// Reverse of SetCharaFromTableID: the manager maps the stored id back to its table index.
		return iconMngr.GetIconTableID(chara);
	}

	/// <summary>
	/// Cycles from badge_new to badge_lock, badge_siyouchu, badge_taishou, then empty; any other
	/// value, including empty, gives badge_new, so the cycle repeats.
	/// </summary>
	public string GetNextBadgeType()
	{
		string text = string.Empty;
		switch (strCurrentNewBadge)
		{
		case "badge_new":
			text = "badge_lock";
			break;
		case "badge_lock":
			text = "badge_siyouchu";
			break;
		case "badge_siyouchu":
			text = "badge_taishou";
			break;
		case "badge_taishou":
			text = string.Empty;
			break;
		default:
			text = "badge_new";
			break;
		}
		return text;
	}
}
