/*
 * Plays a card compose or evolution animation and sends the matching request to the server. A
 * caller invokes StartCompose or StartEvolution, which only stores the inputs and sets funcState;
 * Update then runs whichever state method funcState holds, once per frame. The init state builds
 * icons and tracers, then a coroutine sends the request; on success ChangeCharacter loads the
 * result card texture, plays both SpriteStudio animations and enters StateGLowCheck. That state
 * plays card sounds and spawns the glow at set frames, then StateEndCheck fades to white, destroys
 * everything and calls the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartsYankeeEvolution : MonoBehaviour {

	/// <summary>
	/// Applied both as the glow effect's transform scale and as its GarbezaParticleScaler.Scale, so
	/// the two stay equal.
	/// </summary>
	public float GlowEffectScale = 0.2f;
	/// <summary>
	/// Frame of animationEvol[1] at or after which StateGLowCheck spawns the glow effect and hands
	/// over to StateEndCheck.
	/// </summary>
	public float GlowStartFrame = 132.0f;
	// 進化演出用 1枚ごとのEffect タイミング
	// {10,20,30,40,50}
	public float[] CardSEStart = new float[] { 10.0f, 20.0f, 30.0f, 40.0f, 50.0f };
	// 4,5枚目のタイミング
	public float CardSENext = 70.0f;

	/// <summary>
	/// A CardOneShot sound plays only for an index still false, so as initialized only card 1
	/// triggers it, at frame CardSEStart[0]; Initialize does not reset these flags or isCardSENext.
	/// </summary>
	private bool[] isCardSEStart = new bool[] { false, true, true, true, true };


	/// <summary>
	/// Compose-mode icon sprites keyed evolution_iconN with N from 1; it stays empty in evolve
	/// mode, so UpdateIconAnimation and the icon loop in DelayEvolutionAnimRenderer do nothing
	/// there.
	/// </summary>
	private Dictionary<string, MirabexBundleIconSprite> iconPartsDictionary;
	/// <summary>
	/// In compose mode, one empty root per icon carrying the traced outer transform; in evolve
	/// mode, placeholder objects keyed by item icon name plus "_" plus index. Its count sets how
	/// many card sounds StateGLowCheck checks.
	/// </summary>
	private Dictionary<string, GameObject> iconPartsObjectDictionary;
	private MirabexUIPartsRootManager uiRootManager;

	/// <summary>
	/// Index 1 is the animation whose frame drives every timing check and whose parts the tracer
	/// follows; both animations are paused, played and shown together.
	/// </summary>
	private SsSprite[] animationEvol;
	private SpriteStudioAnimTracer[] animTracer;

	private GameObject[] animTracerObject;

	private bool isGlowEffect;
	private GameObject glowEffect;

	// 進化演出用 4,5枚目のみのSE再生。
	private bool isCardSENext;

	/// <summary>
	/// Besides picking the init state, this only affects which glow effect StateGLowCheck spawns.
	/// </summary>
	private enum ScreenType
	{
		Compose,	// 合体
		Evolve,		// 進化
	};

	private PartsId[] evolMaterialParts;
	private Character[] evolMaterialChara;
	private Character destCharacterSource;

	/// <summary>
	/// Current per-frame state run by Update; null means idle, for example while the network
	/// request or the asset load is pending.
	/// </summary>
	private System.Action funcState;

	/// <summary>
	/// Caller's completion callback, run after the final fade and Destroy.
	/// </summary>
	private System.Action delegateCallback;
	private ScreenType screenType;
	/// <summary>
	/// GameObjects of the two animations, kept so their renderers can be switched off during setup
	/// and back on in DelayEvolutionAnimRenderer.
	/// </summary>
	private GameObject[] evolutionAnim;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Called by each init state rather than by Start, so the tracers and lookups are built in the
	/// first Update after StartCompose or StartEvolution. If the PartsRoot path is missing,
	/// GetComponent on the null FindChild result throws.
	/// </summary>
	private void Initialize()
	{
		iconPartsObjectDictionary = null;
		iconPartsDictionary = null;
		animationEvol = null;
		glowEffect = null;
		isGlowEffect = false;
		funcState = null;

		animTracer = new SpriteStudioAnimTracer[2];
		animTracerObject = new GameObject[2];

		animTracerObject[0] = new GameObject("AnimationTracer1");
		animTracerObject[0].transform.parent = this.gameObject.transform;
		animTracer[0] = animTracerObject[0].AddComponent<SpriteStudioAnimTracer>();

		animTracerObject[1] = new GameObject("AnimationTracer2");
		animTracerObject[1].transform.parent = this.gameObject.transform;
		animTracer[1] = animTracerObject[1].AddComponent<SpriteStudioAnimTracer>();

		//親に設置してるプレハブからパーツ情報を取得
		uiRootManager = this.gameObject.transform.FindChild("AnchorCenter/UIScaler/PartsRoot").GetComponent<MirabexUIPartsRootManager>();
		uiRootManager.SetActive(true);

		animationEvol = new SsSprite[2];
		evolutionAnim = new GameObject[2];
	}

	// Update is called once per frame
	void Update () {

		// States may replace funcState during their own call; the new state runs from the next
		// frame.
		if (this.funcState != null)
		{
			this.funcState();
		}
	}

	/// <summary>
	/// A private method, not a Unity message; it runs only from the fade callback in StateEndCheck
	/// and needs both dictionaries non-null, which holds once an init state has run. DestroyObject
	/// defers destruction to the end of the frame, so the caller's callback still runs afterwards.
	/// </summary>
	void Destroy()
	{
		foreach (var icons in iconPartsDictionary)
		{
			DestroyObject(icons.Value.gameObject);
		}
		iconPartsDictionary.Clear();
		iconPartsDictionary = null;

		foreach (var icons in iconPartsObjectDictionary)
		{
			DestroyObject(icons.Value.gameObject);
		}
		iconPartsObjectDictionary.Clear();
		iconPartsObjectDictionary = null;

		for (int i = 0; i < animTracerObject.Length; i++)
		{
			DestroyObject(animTracerObject[i]);
		}
		animTracerObject = null;
		DestroyObject(glowEffect);
		DestroyObject(this.gameObject);
	}

	/// <summary>
	/// Only records the inputs; work starts on the next Update through StateComposeInit. Each
	/// element of evolMaterial becomes one icon, and the per-card slots and sound timings cover
	/// five.
	/// </summary>
	public void StartCompose(Character[] evolMaterial, Character destCharacter, System.Action delegate_Callback = null)
	{
		screenType = ScreenType.Compose;
		delegateCallback = delegate_Callback;
		evolMaterialChara = evolMaterial;
		destCharacterSource = destCharacter;
		funcState = StateComposeInit;
	}

	/// <summary>
	/// Evolve counterpart of StartCompose: materials are part ids, shown through the animation's
	/// own icon parts instead of created sprites.
	/// </summary>
	public void StartEvolution(PartsId[] evolMaterial, Character destCharacter, System.Action delegate_Callback = null)
	{
		screenType = ScreenType.Evolve;
		delegateCallback = delegate_Callback;
		evolMaterialParts = evolMaterial;
		destCharacterSource = destCharacter;
		funcState = StateEvolutionInit;
	}


	private void StateComposeInit()
	{
		Initialize();

		iconPartsDictionary = new Dictionary<string, MirabexBundleIconSprite>();

		// Both animations stay paused and inactive until ChangeCharacter plays them and
		// DelayEvolutionAnimRenderer activates them.
		animationEvol[0] = uiRootManager.GetUIParts("EvolutionAnim1").SsAnim;
		animationEvol[1] = uiRootManager.GetUIParts("EvolutionAnim2").SsAnim;
		animationEvol[0].Pause();
		animationEvol[1].Pause();
		animationEvol[0].gameObject.SetActive(false);
		animationEvol[1].gameObject.SetActive(false);

		evolutionAnim[0] = uiRootManager.GetUIParts("EvolutionAnim1").gameObject;
		evolutionAnim[1] = uiRootManager.GetUIParts("EvolutionAnim2").gameObject;
		evolutionAnim[0].renderer.enabled = false;
		evolutionAnim[1].renderer.enabled = false;

		iconPartsObjectDictionary = new Dictionary<string, GameObject>();
		for (int i = 0; i < evolMaterialChara.Length; i++)
		{
			// Names run evolution_icon1..count so they match the animation part names that the
			// tracer follows and that later lookups rebuild from the index.
			MirabexBundleIconSprite iconParts = MirabexBundleIconSprite.CreateBundleIconParts("evolution_icon" + (i + 1), new Vector3(0, 0, -3f), Vector3.one, GarbezaUIUtility.FindChildRecursively(this.transform, "UIScaler").gameObject);
			iconParts.SetIconFromCharacter(evolMaterialChara[i], MirabexBundleIconSprite.IconLabelTextType.Lv);
			iconPartsDictionary.Add("evolution_icon" + (i + 1), iconParts);

			// The sprite is re-parented under a new root: the root takes the traced transform of
			// part evolution_iconN and the sprite that of evolution_iconN_tex relative to it, so
			// both motions combine.
			GameObject iconObject = new GameObject("evolution_icon" + (i + 1) + "_Root");
			iconPartsObjectDictionary.Add("evolution_icon" + (i + 1), iconObject);

			iconObject.transform.parent = iconParts.transform.parent;
			iconParts.gameObject.transform.parent = iconObject.transform;

			// Registers both part names with tracer 1 so UpdateIconAnimation can read their state
			// by name.
			if (!animTracer[1].AddSSAnimEx(animationEvol[1], SSAnimTraceAttr.POSITION | SSAnimTraceAttr.ROTATION | SSAnimTraceAttr.SCALE, "evolution_icon" + (i + 1) + "_tex"))
			{
			}
			if (!animTracer[1].AddSSAnimEx(animationEvol[1], SSAnimTraceAttr.POSITION | SSAnimTraceAttr.ROTATION | SSAnimTraceAttr.SCALE, "evolution_icon" + (i + 1)))
			{
			}
			// Stays hidden until DelayEvolutionAnimRenderer turns it on.
			iconParts.gameObject.SetActive(false);
		}

		//カードの表示の有無
		for (int i = 0; i < 5; i++)
		{
			// GetPart returns null for parts the animation lacks, so each one is checked before
			// use.
			SsPart sspart = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_tex");
			SsPart sspart2 = animationEvol[1].GetPart("evolution_icon" + (i + 1));
			if (sspart != null)
			{
				sspart.SetPartsFixedHide(false);
			}
			if (sspart2 != null)
			{
				sspart2.SetPartsFixedHide(false);
			}
		}

		// Only slots past the last material are handled here, e.g. three materials give slots 4
		// and 5.
		for (int i = evolMaterialChara.Length; i < 5; i++)
		{
			SsPart sspart = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff1");
			SsPart sspart2 = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff2");
			SsPart sspart3 = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff3");
			if (sspart != null)
			{
				sspart.SetPartsFixedHide(false);
			}
			if (sspart2 != null)
			{
				sspart2.SetPartsFixedHide(false);
			}
			if (sspart3 != null)
			{
				sspart3.SetPartsFixedHide(false);
			}
		}

		// Paired with UpdateAlways(true) in DelayEvolutionAnimRenderer.
		animationEvol[0].UpdateAlways(false);
		animationEvol[1].UpdateAlways(false);

		// Init runs once; Update idles until the request completes.
		funcState = null;

		// On success the result card loads; isGlowEffect is reset so StateGLowCheck can spawn the
		// glow.
		StartCoroutine(SendComposeData(delegate()
		{
			ChangeCharacter(destCharacterSource);
			isGlowEffect = false;
		}));
	}

	/// <summary>
	/// Same flow as StateComposeInit, but the material icons are drawn by the animation's own _tex
	/// parts through UV rects on a loaded atlas, so no sprites are created and iconPartsDictionary
	/// stays empty.
	/// </summary>
	private void StateEvolutionInit()
	{
		Initialize();

		iconPartsDictionary = new Dictionary<string, MirabexBundleIconSprite>();
		animationEvol[0] = uiRootManager.GetUIParts("EvolutionAnim1").SsAnim;
		animationEvol[1] = uiRootManager.GetUIParts("EvolutionAnim2").SsAnim;
		animationEvol[0].gameObject.SetActive(false);
		animationEvol[1].gameObject.SetActive(false);

		evolutionAnim[0] = uiRootManager.GetUIParts("EvolutionAnim1").gameObject;
		evolutionAnim[1] = uiRootManager.GetUIParts("EvolutionAnim2").gameObject;
		evolutionAnim[0].renderer.enabled = false;
		evolutionAnim[1].renderer.enabled = false;

		iconPartsObjectDictionary = new Dictionary<string, GameObject>();

		// The atlas replaces the texture named MirabexIconBaseAtlasTexture in animationEvol[1], so
		// the item icon names set below resolve against it.
		Texture2D atlasTexture = Resources.Load("UI/Atlas/kk_resultAtlasTexture") as Texture2D;
		SpriteStudioAnimUtility.SetSSAnimTexture2D(animationEvol[1], atlasTexture, "MirabexIconBaseAtlasTexture");

		//アイコン再セット
		for (int i = 0; i < evolMaterialParts.Length; i++)
		{
			SsPart sspart = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_tex");

			string iconName = "item_L_";
			// The icon name is item_L_ followed by the part's picture id from the static part
			// table.
			iconName += Mirabex.Data.Static.PartsParam.DataList[evolMaterialParts[i]].GetPicId();

			SpriteStudioAnimUtility.SetSSUVRect(sspart, iconName, true);

			GameObject iconParts = new GameObject(iconName);
			// The index suffix keeps keys distinct when two materials share a picture;
			// Dictionary.Add throws on a duplicate key.
			iconPartsObjectDictionary.Add(iconName + "_" + i, iconParts);
			iconParts.transform.parent = gameObject.transform;
		}

		//カードの表示の有無
		for (int i = evolMaterialParts.Length; i < 5; i++)
		{
			// Unlike compose, only the unused slots get this call.
			SsPart sspart = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_tex");
			SsPart sspart2 = animationEvol[1].GetPart("evolution_icon" + (i + 1));
			if (sspart != null)
			{
				sspart.SetPartsFixedHide(false);
			}
			if (sspart2 != null)
			{
				sspart2.SetPartsFixedHide(false);
			}
		}

		for (int i = evolMaterialParts.Length; i < 5; i++)
		{
			SsPart sspart = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff1");
			SsPart sspart2 = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff2");
			SsPart sspart3 = animationEvol[1].GetPart("evolution_icon" + (i + 1) + "_eff3");
			if (sspart != null)
			{
				sspart.SetPartsFixedHide(false);
			}
			if (sspart2 != null)
			{
				sspart2.SetPartsFixedHide(false);
			}
			if (sspart3 != null)
			{
				sspart3.SetPartsFixedHide(false);
			}
		}

		funcState = null;

		StartCoroutine(SendEvolutionData(delegate()
		{
			ChangeCharacter(destCharacterSource);
			isGlowEffect = false;
		}));
	}

	/// <summary>
	/// Reads the base slot and exactly five material slots, so SelectedComposeMaterialSlotId must
	/// hold at least five entries. Setup precedes SetParam and Connect; callback runs only on
	/// Success, and any other code goes to SendResultErrorHandler.
	/// </summary>
	private IEnumerator SendComposeData(System.Action callback)
	{
		int source_slot_id = Mirabex.Data.UserStatus.SelectedIconSlotId;
		int material_slot_id_1 = Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId[0];
		int material_slot_id_2 = Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId[1];
		int material_slot_id_3 = Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId[2];
		int material_slot_id_4 = Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId[3];
		int material_slot_id_5 = Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId[4];

		Toolbox.NetworkManager.Setup(NetworkManager.Type.StrongCompose);

		Toolbox.NetworkManager.SetParam_StrongCompose(source_slot_id, material_slot_id_1, material_slot_id_2, material_slot_id_3, material_slot_id_4, material_slot_id_5);
		yield return StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code) =>
		{
			if (code == NetworkTaskBase.EndCode.Success)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				SendResultErrorHandler(code);
			}
		}));
	}

	/// <summary>
	/// The evolve request sends only the selected base slot, cast to SlotId; otherwise the flow
	/// matches SendComposeData.
	/// </summary>
	private IEnumerator SendEvolutionData(System.Action callback)
	{
		int selectedSlotId = Mirabex.Data.UserStatus.SelectedIconSlotId;
		SlotId source_slot_id = (SlotId)selectedSlotId;

		Toolbox.NetworkManager.Setup(NetworkManager.Type.EvolveCompose);
		Toolbox.NetworkManager.SetParam_EvolveCompose(source_slot_id);
		yield return StartCoroutine(Toolbox.NetworkManager.Connect((NetworkTaskBase.EndCode code) =>
		{
			if (code == NetworkTaskBase.EndCode.Success)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				SendResultErrorHandler(code);
			}
		}));
	}

	/// <summary>
	/// Only ErrorConnect opens a message box; for other failure codes nothing happens here and
	/// funcState stays null.
	/// </summary>
	private void SendResultErrorHandler(NetworkTaskBase.EndCode code)
	{
		if (code == NetworkTaskBase.EndCode.ErrorConnect)
		{
			MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox(string.Empty, Toolbox.UIManager.GetPanel("FrontGUI"));
			msgBox.SetMessageBoxButtonFromText(new MirabexCommonMessageBox.MirabexMessageButtonState[]
			{
				new MirabexCommonMessageBox.MirabexMessageButtonState
				{
					buttonText = Toolbox.SystemText.Get("lbl_btn_0010"),
					buttonTap = OnTapErrorMessageBox
				}
			});
			msgBox.SetMessageBoxMessageFromID("net_msg_0007");
		}
	}

	/// <summary>
	/// Fades to black over 0.2 s, then lets the next Update run StateBackScreen.
	/// </summary>
	private void OnTapErrorMessageBox(GameObject obj, MirabexCommonMessageBox box)
	{
		Toolbox.UIManager.FadeOut(0.2f, Color.black, "FadeGUI", delegate
		{
			funcState = StateBackScreen;
		});
	}

	/// <summary>
	/// Runs once: requests the previous screen, then goes idle.
	/// </summary>
	private void StateBackScreen()
	{
		Toolbox.UIManager.SetBackScreen();
		funcState = null;
	}

	/// <summary>
	/// Runs every frame after playback starts. Each sound fires once as the frame passes its
	/// threshold; with defaults, CardEffect plays once when the frame reaches 70.
	/// </summary>
	private void StateGLowCheck()
	{
		//アイコンのアニメーションを更新する
		UpdateIconAnimation();
		for (int i = 0; i < iconPartsObjectDictionary.Count; i++)
		{
			// The icon count bounds the index, and CardSEStart holds five entries.
			if (animationEvol[1]._animeFrame >= CardSEStart[i] && !isCardSEStart[i])
			{
				MenuAudioManager.Play(MenuAudioManager.MenuSE.CardOneShot);
				isCardSEStart[i] = true;
			}
		}

		if (animationEvol[1]._animeFrame >= CardSENext && !isCardSENext)
		{
			MenuAudioManager.Play(MenuAudioManager.MenuSE.CardEffect);
			isCardSENext = true;
		}

		//エフェクトを再生する
		if (animationEvol[1]._animeFrame >= GlowStartFrame && !isGlowEffect)
		{
			Transform parent = Toolbox.UIManager.GetPanel("TopGUI").transform;
			// Effect e0407 is used only for a compose whose ComposeInfo.IsSuccess is 0; every
			// evolve and any other compose result use e0408.
			glowEffect = Toolbox.ObjectManager.CreateObject((Mirabex.Data.ComposeInfo.IsSuccess == 0 && screenType == ScreenType.Compose) ? "e0407" : "e0408") as GameObject;
			// Sets the layer through the whole hierarchy so every child renders on layer 14.
			ChangeGameObjectLayer(glowEffect, 14/*front*/);
			glowEffect.transform.parent = parent;
			glowEffect.transform.localPosition = Vector3.zero;
			glowEffect.transform.localScale = new Vector3(GlowEffectScale, GlowEffectScale, GlowEffectScale);
			GarbezaParticleScaler scaleScript = glowEffect.AddComponent<GarbezaParticleScaler>();
			scaleScript.Scale = GlowEffectScale;
			isGlowEffect = true;

			// The state changes only once the glow exists, e.g. at frame 132 by default.
			funcState = StateEndCheck;
		}
	}

	private void StateEndCheck()
	{
		//アイコンのアニメーションを更新する
		UpdateIconAnimation();

		// Fires two frames early, e.g. an end frame of 180 triggers at 178 or later; the frame is
		// then snapped to 180 and paused so the last pose holds through the fade.
		if (animationEvol[1]._animeFrame >= animationEvol[1]._endAnimeFrame - 2)
		{
			animationEvol[1]._animeFrame = animationEvol[1]._endAnimeFrame;
			animationEvol[1].Pause();

			Toolbox.UIManager.FadeOut(0.5f, Color.white, "FadeGUI", delegate
			{
				Destroy();

				if (delegateCallback != null)
				{
					delegateCallback();
				}
			});
			// Cleared at once so the fade and teardown are not requested again on later frames.
			funcState = null;
		}
	}

	/// <summary>
	/// Started by ChangeCharacter after Play; after 0.1 s it enables updating, the animation
	/// objects and renderers, and the compose icon sprites.
	/// </summary>
	IEnumerator DelayEvolutionAnimRenderer()
	{
		yield return new WaitForSeconds(0.1f);

		for (int i = 0; i < animationEvol.Length; i++)
		{
			animationEvol[i].UpdateAlways(true);
			animationEvol[i].gameObject.SetActive(true);
		}

		for (int i = 0; i < evolutionAnim.Length; i++)
		{
			evolutionAnim[i].renderer.enabled = true;
		}

		// Rebuilds the evolution_iconN keys from the index, matching StateComposeInit; in evolve
		// mode the dictionary is empty and this loop is skipped.
		for (int i = 0; i < iconPartsDictionary.Count; i++)
		{
			string iconName = "evolution_icon" + (i + 1);
			iconPartsDictionary[iconName].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Loads the destination card texture from an asset bundle, falling back to bundle card_00000
	/// when the first load yields no handle. Only when handle, bundle and texture are all present
	/// does it set the texture, play both animations and enter StateGLowCheck; otherwise funcState
	/// stays null and the sequence stops there.
	/// </summary>
	private void ChangeCharacter(Character changeCharacter)
	{
		System.Action<string, AssetBundleHandle> callback = delegate(string str, AssetBundleHandle handle)
		{
			Texture2D texture1 = null;

			if (handle == null)
			{
				return;
			}

			AssetBundle bundle = handle.AssetBundle;
			if (bundle == null)
			{
				return;
			}

			texture1 = bundle.Load(str) as Texture2D;
			if (texture1 == null)
			{
				return;
			}

			SpriteStudioAnimUtility.SetSSAnimTexture2D(animationEvol[1], texture1, "MirabexCardAtlasTexture");

			for (int i = 0; i < animationEvol.Length; i++)
			{
				animationEvol[i].Play();
			}
			funcState = StateGLowCheck;
			StartCoroutine(DelayEvolutionAnimRenderer());
		};

		GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
		if (bundleLoader == null)
		{
			return;
		}
		// Replace swaps every C in the resource id for card_; the result names both the bundle and
		// the texture asset inside it.
		string strName = Mirabex.Data.Static.CharacterParamList.List[(CharaId)changeCharacter.CharaId].ResourceId().Replace("C", "card_");
		string dummyName = "card_00000";
		bundleLoader.LoadBundleObject(strName, delegate(AssetBundleHandle handle)
		{
			if (handle == null)
			{
				bundleLoader.LoadBundleObject(dummyName, delegate(AssetBundleHandle handle2)
				{
					callback(dummyName, handle2);
				}, ".bytes");
			}
			else
			{
				callback(strName, handle);
			}
		}, ".bytes");
	}

	/// <summary>
	/// Copies tracer 1's state onto the compose icons: part evolution_iconN drives the root, pushed
	/// to z -3, and part evolution_iconN_tex drives the sprite within it. For example, a traced
	/// position of (10, 5, 0) places the root at (10, 5, -3).
	/// </summary>
	private void UpdateIconAnimation()
	{
		Vector3 zPos = new Vector3(0f, 0f, -3f);
		Vector3 pos = Vector3.zero;
		float rot = 0f;
		float opa = 0f;
		Vector3 scale = Vector3.zero;

		for (int i = 0; i < iconPartsDictionary.Count; i++)
		{
			string iconName = "evolution_icon" + (i + 1);
			if (animTracer[1].GetCurrentAnimState(out pos, out rot, out scale, out opa, iconName))
			{
				iconPartsObjectDictionary[iconName].transform.localScale = scale;
				iconPartsObjectDictionary[iconName].transform.localPosition = pos + zPos;
				iconPartsObjectDictionary[iconName].transform.localRotation = Quaternion.Euler(0, 0, rot);
			}

			if (animTracer[1].GetCurrentAnimState(out pos, out rot, out scale, out opa, iconName + "_tex"))
			{
				iconPartsDictionary[iconName].gameObject.transform.localScale = scale;
				iconPartsDictionary[iconName].gameObject.transform.localPosition = pos;
				iconPartsDictionary[iconName].gameObject.transform.localRotation = Quaternion.Euler(0, 0, rot);
			}
		}
	}

	/// <summary>
	/// Recursive, and a null object is ignored; each child gets the layer before recursing, and the
	/// recursive call sets it again.
	/// </summary>
	private void ChangeGameObjectLayer(GameObject obj, int layerNum)
	{
		if (obj == null)
		{
			return;
		}
		obj.layer = layerNum;
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			obj.transform.GetChild(i).gameObject.layer = layerNum;
			ChangeGameObjectLayer(obj.transform.GetChild(i).gameObject, layerNum);
		}
	}
}
