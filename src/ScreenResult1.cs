/*
 * Drives the quest victory result screen as a chain of sprite animations, where each animation's
 * finish callback or a tap starts the next step. FuncInitialize builds the UI parts and pre-made
 * card icons, then fills the player banner on Result2 and plays the clear, speed and per-player
 * luck rewards. A tap moves to the Result3 summary, which lists money, experience and parts, then
 * steps through each gained card and opens a full-screen reveal from the ResultGet prefab for new
 * cards. One ScreenTouch button serves every tap stop by swapping its OnTapDelegate, and pointer
 * and length fields carry progress between callbacks. DestroyUIPrefabInstance resets all of this
 * state before the next screen is chosen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
/// <summary>
/// 勝利画面 (孵化あり)
/// </summary>
public class ScreenResult1 : ScreenControllerBase
{
	/// <summary>
	/// These three IDs are checked in FuncInitialize. For the two single-play quests the same
	/// number must match both QuestStartProgress and SelectQuestId, while the tutorial ID needs a
	/// QuestStartProgress of 0.
	/// </summary>
	private const int TUTORIAL_QUESTID        = 999;  //  チュートリアルのクエストID
	private const int SINGLE5_QUESTID         = 19;   //  初めてのクエストID
	private const int SINGLE10_QUESTID        = 43;   //  困難なクエストID
	/// <summary>
	/// Event IDs handed to ExecArtLtv, one per matched quest. ExecArtLtv drops a value of 0, and
	/// none of these is 0.
	/// </summary>
	private const int PT_TUTORIAL_CLEAR       = 27697;	//  ポイント付与 チュートリアルクリア時
	private const int PT_SINGLE5_CLEAR        = 27698;	//  ポイント付与 1人プレイクエスト５をクリア時
	private const int PT_SINGLE10_CLEAR       = 27699;	//  ポイント付与 1人プレイクエスト１０をクリア時
	/// <summary>
	/// Upper bounds for the numbered UI children: ResultItem1..6 on Result3, and ResultIcon1..15
	/// with their iconRoot1..15 objects. Loops run from 1 up to these values inclusive, and
	/// RESULT_ICON_NUM also caps the staged card count.
	/// </summary>
	private const int RESULT_ITEM_NUM         = 6;  //  結果に表示するパーツ数の定数
	private const int RESULT_ICON_NUM         = 15; //	結果に表示するアイコン数の定数
	/// <summary>
	/// Number of player entries walked in multiplayer. ShowResultMain reads entries 0 to 3 of the
	/// player list on every pass, so that list must hold at least four entries.
	/// </summary>
	private const int PLAYER_NUM              = 4;  //	プレイヤーの数の定数

	/// <summary>
	/// Prefix of the hidden per-card icon objects that SetCharacterIcon builds. They are keyed in
	/// IconDictionary as iconRoot1, iconRoot2 and so on, so the number matches characterPointer.
	/// </summary>
	private const string ICON_NAME            = "iconRoot";		//	親オブジェクト名
	/// <summary>
	/// Seconds used for the pause between card animations and for the fade out to home. It is also
	/// passed to the music fader.
	/// </summary>
	private const float WAIT_TIME             = 0.2f;			//	待機時間
		
	/// <summary>表示するパーツのName名の割り振り</summary>
	public enum PrefabName
	{
		/// <summary>
		/// Each member's ToString() is both the prefab name given to
		/// MirabexUIUtility.CreateUIPrefabInstance and the key into PartsRootDictionary. Renaming a
		/// member changes which prefab is looked up.
		/// </summary>
		Result1,
		Result2,
		Result3,
		ResultGet,
		ScreenTouch,
	}
	
	/// <summary>UIパーツ一覧</summary>
	private Dictionary<string, MirabexUIPartsRootManager>			PartsRootDictionary  =	new Dictionary<string, MirabexUIPartsRootManager>();	//	アニメーション用Prefabの辞書

	/// <summary>アニメーション用Prefabを生成する際に使用する初期値</summary>
	private Dictionary<PrefabName, Dictionary<string, float>>		PartsRootInitInfo    =	new Dictionary<PrefabName, Dictionary<string, float>>();	//	表示に使用するPrefab定義
	
	/// <summary>表示に使用するアイコンの辞書</summary>
	private Dictionary<string, GameObject>							IconDictionary       =	new Dictionary<string, GameObject>();	//	プレイコンテンツ名辞書

	/// <summary>マルチのプレイヤーIDを保管する</summary>
	private List<int>												playerNumList		 =  new List<int>();

	/// <summary>
	/// Set only at the end of FuncInitialize, and read by IsInit.
	/// </summary>
	private bool isInit;																													//  再作成防止用フラグ

	/// <summary>
	/// Copied from Mirabex.Data.QuestResult in FuncInitialize and read by every reward and card
	/// step. DestroyUIPrefabInstance sets it back to null, so no chain callback may run after that.
	/// </summary>
	private Mirabex.QuestResult Result;																												//	保持しているクエストリザルト情報

	/// <summary>パーツとカードの段階的取得用ポインタ</summary>
	private int																itemPointer;
	
	/// <summary>獲得したパーツ数</summary>
	private int																itemLength;
	
	/// <summary>カードを段階的取得用ポインタ</summary>
	private int																characterPointer;
	
	/// <summary>獲得したカード数</summary>
	private int																characterLength;
	
	/// <summary>クエストで獲得できるパーツをクエストリザルト情報から取得</summary>
	private QuestResultGetPartsInfo[]										resultItems;
	
	/// <summary>クエストで取得できるカード</summary>
	private QuestResultGetCharacterInfo[]									resultCharacters;
	
	/// <summary>段階的に取得したカードの変数</summary>
	private QuestResultGetCharacterInfo										resultCharacter;

	/// <summary>フレンドが先頭に来る場合のオブジェクトスイッチフラグ</summary>
	private bool															switchFlag;

	/// <summary>音量フェード用</summary>
	private MusicVolumeFader musicFader = null;
	/// <summary>
	/// Name of the last card bundle loaded by ShowFirstGetCard. Each later successful load releases
	/// this one through RemoveBundleData before storing its own name.
	/// </summary>
	private string							beforeAssetBundleDataName = ""; //	新規カード取得時前回で取得したBGMの情報の消去
	
	/// <summary>フレンドが先頭になるかのフラグ</summary>
	private bool															playerFlag = true;
	
	/// <summary>プレハブの初期設定</summary>
    public void SetPrefabInitParams()
	{
		// Holds the init values for each prefab. ResultGet's endFrame of 149 is read back by
		// ShowFirstGetCard for the reveal range and by TappedScreenTouchBetweenGetCard for its
		// last-frame range. Dictionary.Add throws on a duplicate key, so this method may run only
		// once between resets by DestroyUIPrefabInstance.
		PartsRootInitInfo.Add(PrefabName.Result1, new Dictionary<string, float>
		{
			{"loop",			1},
			{"startFrame",		0},
			{"endFrame",		0},
		});
		
		PartsRootInitInfo.Add(PrefabName.Result2, new Dictionary<string, float>
		{
			{"loop",			1},
			{"startFrame",		0},
			{"endFrame",		0},
		});
		
		PartsRootInitInfo.Add(PrefabName.Result3, new Dictionary<string, float>
		{
			{"loop",			1},
			{"startFrame",		0},
			{"endFrame",		0},
		});
		
		PartsRootInitInfo.Add(PrefabName.ResultGet, new Dictionary<string, float>
		{
			{"loop",			1},
			{"startFrame",		0},
			{"endFrame",		149},
		});
		
		// ScreenTouch gets an empty table, so its prefab is created with no loop or frame values.
		PartsRootInitInfo.Add(PrefabName.ScreenTouch, new Dictionary<string, float>
		{
		});
    }

    /// <summary>ScreenControllerBase継承</summary>
	public override bool FuncInitialize()
	{
		Toolbox.ScreenSlideManager.IsSlide				=	false;
		// The order matters. The prefabs must exist before SetCharacterIcon and ShowResultMain
		// look them up, and Result must be set before SetCharacterIcon reads its card list.
		CreateUIPrefabInstance();
		Result										=	Mirabex.Data.QuestResult;						//	獲得したリザルト情報を取得
				
		SetCharacterIcon();	//	必要なアイコンをあらかじめセットする
		// A lost raid skips the banner and reward animations on Result2 and opens the Result3
		// summary directly. Every other case starts with ShowResultMain.
		if( Mirabex.Data.SelectQuestInfo.IsRaidEventQuest && Mirabex.Data.DataRaidResult.IsWin == false )
		{
			ChainAnimationResultTitleAfter(true);		//	レイド敗北時は獲得結果の表示から始める
		}
		else
		{
			ShowResultMain();
		}
		
		//	ご褒美チェック( クエストのクリア状態を見て、ポイント付与 )
		if( !Mirabex.Data.UserStatus.IsSelectQuestEvent )
		{
			// Single play always qualifies. In multiplayer only the side that is server on either
			// connector sends, so a client does not send the point event.
			if( !Mirabex.Data.UserStatus.IsSelectQuestMulti ||
				Toolbox.BlueToothConnector.IsServer ||
				Toolbox.PhotonConnector.IsServer )
			{
				//	チュートリアルでの遊びをチェック
				if( Mirabex.Data.UserStatus.QuestStartProgress == 0 &&
					 Mirabex.Data.UserStatus.SelectQuestId == (QuestId)TUTORIAL_QUESTID )
				{
					ExecArtLtv( PT_TUTORIAL_CLEAR );
				}
				//	1人プレイクエスト５のクリア状態をチェック
				else if( Mirabex.Data.UserStatus.QuestStartProgress == SINGLE5_QUESTID &&
							Mirabex.Data.UserStatus.SelectQuestId == (QuestId)SINGLE5_QUESTID )
				{
					// Example: quest 19 started with QuestStartProgress 19 sends PT_SINGLE5_CLEAR.
					// Quest 19 started at any other progress sends nothing.
					ExecArtLtv( PT_SINGLE5_CLEAR );
				}
				//	1人プレイクエスト１０のクリア状態をチェック
				else if( Mirabex.Data.UserStatus.QuestStartProgress == SINGLE10_QUESTID &&
							Mirabex.Data.UserStatus.SelectQuestId == (QuestId)SINGLE10_QUESTID )
				{
					ExecArtLtv( PT_SINGLE10_CLEAR );
				}
			}
		}
		
		// Starts the result BGM. Each new-card reveal later lowers its volume and restores it
		// through a MusicVolumeFader.
		PlayBGM( Define.KPartsBundleName.Bgm02.ToString() );
		isInit = true;
		Toolbox.TapEffectManager.SubscribeToGesture ();
        return true;
	}

    //  生成が完了したらtrue
    public bool IsInit()
    {
		// Callers can poll this to learn whether FuncInitialize has run to its end.
		return isInit;
	}
	
	/// <summary>UIの使用するPrefabを生成する。</summary>
	public void CreateUIPrefabInstance()
	{
		// Fills PartsRootInitInfo first. Its keys are then copied to an array, and each key
		// becomes one prefab instance registered in PartsRootDictionary under its name.
		SetPrefabInitParams();
		var tempPrefabNames = PartsRootInitInfo.Keys.ToArray();
		foreach( var prefabName in tempPrefabNames )
		{
			var prefabNameStr        = prefabName.ToString();
			MirabexUIUtility.CreateUIPrefabInstance( prefabNameStr, PartsRootInitInfo[ prefabName ], PartsRootDictionary, false );
		}
	}
	
	/// <summary>生成したUIを破棄する。</summary>
    public void DestroyUIPrefabInstance()
	{
		// Destroys every built prefab root and every icon object. It then replaces all containers
		// with new empty ones and resets pointers, flags and fader, so FuncInitialize can build
		// the screen again from scratch.
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> tempRoot in PartsRootDictionary )
		{
			tempRoot.Value.DestroyUIObject();
		}
		
		foreach( KeyValuePair<string, GameObject> tempIcon in IconDictionary )
		{
			Destroy( tempIcon.Value );
		}
		
		// SetPrefabInitParams uses Add, so PartsRootInitInfo must be emptied here or a later
		// rebuild throws on duplicate keys.
		PartsRootDictionary						=	new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo						=	new Dictionary<PrefabName, Dictionary<string, float>>();
		IconDictionary							=	new Dictionary<string, GameObject>();
		
		playerNumList							=	new List<int>();
		
		Result									=	null;									//	保持しているクエストリザルト情報

		resultItems								=	null;									//	クエストで獲得できるパーツをクエストリザルト情報から取得
		resultCharacters						=	null;									//	クエストで取得できるカード
		resultCharacter							=	null;									//	段階的に取得したカードの変数

		itemPointer								=	0;										//	パーツとカードの段階的な取得用ポインタ
		itemLength								=	0;										//	獲得したパーツ数
		characterPointer						=	0;										//	カードを段階的な取得用ポインタ
		characterLength							=	0;										//	獲得したカード数
		
		//	前回読み込んだアセットバンドル名を破棄
		beforeAssetBundleDataName				=	string.Empty;
		musicFader								=	null;
		
		// playerFlag goes back to true so the first player slot is drawn on the next build, and
		// switchFlag goes back to false so no shift is pending.
		playerFlag                              =	true;
		switchFlag								=	false;
	}

	/// <summary>
	/// Builds, up front and hidden, one icon object per gained card, up to 15, at the local
	/// position and scale of Result3's ResultIcon{n}. Each object is parented beside Result3, not
	/// under it. Each gets the card's image, rarity frame and attribute, and copies the
	/// placeholder's render queue settings so it draws in the same layer order. They are shown one
	/// by one later by CardGetAnimationFinishCallBack or TappedScreenTouchFinishedGetCard.
	/// </summary>
	private void SetCharacterIcon()
	{
		//	即座にアイコンを作成する
		string screenName		=	PrefabName.Result3.ToString();
		// Nothing is built if the Result3 prefab is missing.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	15枚作成していく
			for( int iconId = 1; iconId <= RESULT_ICON_NUM; iconId++ )
			{
				//	テーブルに格納されたキャラのIDを参照
				QuestResultGetCharacterInfo[] questResultGetCharacterInfoList	=	Result.GetCharacterInfoList;
				// Example: with 3 cards, iconId 1 to 3 build iconRoot1..3 from list entries 0..2,
				// and iconId 4 to 15 do nothing. A null list builds no icons.
				if( questResultGetCharacterInfoList != null && iconId <= questResultGetCharacterInfoList.Length  )
				{
					Transform iconRoot		=	PartsRootDictionary[ screenName ].transform.FindChildRecursively( "ResultIcon" + iconId );
					
					// An existing key is skipped, so a repeated call does not duplicate icons.
					if( !IconDictionary.ContainsKey( ICON_NAME + iconId ) )
					{
						GameObject iconParent	=	PartsRootDictionary[ screenName ].transform.parent.gameObject.AddChild();
						iconParent.name			=	ICON_NAME + iconId;
					
						MirabexBundleIconSprite bundleIcon	=	MirabexBundleIconSprite.CreateBundleIconParts( "icon", iconRoot.localPosition, iconRoot.localScale, iconParent );
						
						//	ここで同じにしておく
						GarbezaUIParts uiRoot						=	iconRoot.GetComponent<GarbezaUIParts>();
						GarbezaUIParts uiBundle					=	bundleIcon.GetComponent<GarbezaUIParts> ();
						
						// The render queue is copied from the placeholder so the new icon layers
						// exactly where the placeholder does.
						uiBundle.UseSpecialRenderQueue			=	uiRoot.UseSpecialRenderQueue;
						uiBundle.SpecialRenderQueue				=	uiRoot.SpecialRenderQueue;
						
						int imageId								=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoList[ iconId - 1 ].CharacterMId ].ResourceIdInt();
						bundleIcon.SetIcon( imageId, null );
						bundleIcon.SetFrame( (int)Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoList[ iconId - 1 ].CharacterMId ].RarityId );
						bundleIcon.SetAttr( (int)Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoList[ iconId - 1 ].CharacterMId ].AttributeId );

						// The icon stays hidden until its card's turn in the staged card
						// animation.
						iconParent.SetActive( false );
						IconDictionary.Add( iconParent.name, iconParent );
					}
				}
			}
		}
	}
	
	/// <summary>カード獲得演出の前の回想シーンでのアイコンのセット</summary>
	private void SetCardIcon( int charaId, int graphicId, string name, Vector3 pos, Vector3 scale )
	{
		// Creates one hidden icon under Result2 with the caller's name, image, position and scale.
		// If that name already exists nothing is created. The caller then shows the icon through
		// IconDictionary.
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			if( !IconDictionary.ContainsKey( name ) )
			{
				GameObject iconParent	=	PartsRootDictionary[ screenName ].gameObject.AddChild();
				iconParent.name			=	name;
				
				MirabexBundleIconSprite bundleIconSprite	=	MirabexBundleIconSprite.CreateBundleIconParts( "icon", pos, scale , iconParent );
				//	レアリティの設定				
				bundleIconSprite.SetIconDirect( graphicId, null );
				bundleIconSprite.SetFrame( (int)Mirabex.Data.Static.CharacterParamList.List[ (CharaId)charaId ].RarityId );
				bundleIconSprite.SetAttr( (int)Mirabex.Data.Static.CharacterParamList.List[ (CharaId)charaId ].AttributeId );
				
				iconParent.SetActive( false );
				IconDictionary.Add( name, iconParent );
			}
		}
	}
		
	/// <summary>プレイヤー名とラックポイント、アイコンを表示する</summary>
	public void ShowResultMain()
	{
		// Fills the player banner on Result2 and then starts the reward chain. Single play fills
		// one slot. Multiplayer walks four player entries: playerFlag decides whether the current
		// entry gets a slot, and switchFlag draws an entry one slot to the left.
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	マルチか
			if( Mirabex.Data.UserStatus.IsSelectQuestMulti )
			{
				//	マルチのパーティ全てをアイコンに格納する処理
				for( int playerID = 0; playerID < PLAYER_NUM; playerID++ )
				{
					//	プレイヤーの番号を格納する
					if( Toolbox.PhotonConnector.IsMultiplay )
					{
						// Player numbers are collected here. The luck-bonus steps later show bonus
						// n only when some collected PlayerNumber equals n.
						playerNumList.Add( Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].PlayerNumber );
					}
					else if( Toolbox.BlueToothConnector.IsMultiplay )
					{
						playerNumList.Add( Mirabex.Data.Multiplay.MultiPlayers[ playerID ].PlayerNumber );
					}
					
					//	フレンドが先頭に来るときのスイッチング処理
					int mimicPlayerID		=	playerID;	//	プレイヤーのID取得
					if( switchFlag )
					{
						// Example: if entry 2 was a repeat and hidden and entry 3 is new, entry 3
						// is drawn with mimicPlayerID 2 into ResultIcon3 and ResultNameText31/32,
						// and ResultIcon4 is hidden below.
						mimicPlayerID--;					//	エラーを防ぐため１個前のアイコンを参照。
					}

					//	アイコンの中心点
					GarbezaUIParts iconRoot	=	PartsRootDictionary[ screenName ].GetUIParts( "ResultIcon" + (mimicPlayerID + 1) );

					// playerFlag was set by the previous pass. False means this entry's
					// PlayerNumber was already collected, so its slot is hidden instead of filled.
					if( playerFlag )
					{
						// The name goes to ResultNameText{slot}1 and the luck line to
						// ResultNameText{slot}2; for example, slot 2 uses ResultNameText21 and
						// ResultNameText22. The luck shown is the system text prefix followed by
						// LuckPoint plus LuckBonusPoint of the entry's Character1.
						if( Toolbox.PhotonConnector.IsMultiplay )
						{
							//	プレイヤー名の格納
							PartsRootDictionary[ screenName ].SetChildText( "ResultNameText" + (mimicPlayerID + 1) + "1",	Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].UserName									);
							//	ラックポイントの計算。
							PartsRootDictionary[ screenName ].SetChildText( "ResultNameText" + (mimicPlayerID + 1) + "2",	Toolbox.SystemText.Get( "screen_home_03" ) + (Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].Character1.LuckPoint + Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].Character1.LuckBonusPoint ) );

							//	アイコンの画像を格納
							if( iconRoot != null )
							{
								// The placeholder sprite gets the character's image name. A bundle
								// icon named iconSlot{slot} is then laid over it at depth -30 and
								// shown at once.
								iconRoot.Sprite.spriteName =  Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].Character1.CharaId ].ImageId.ToString();
								Vector3 pos				=	new Vector3( iconRoot.transform.localPosition.x, iconRoot.transform.localPosition.y, -30 );		//	奥行は-30に固定
								int imageId				=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].Character1.CharaId ].ResourceIdInt();
								//	残ったアイコンは作る予定がないためSetCardIconを使用
								SetCardIcon( Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].Character1.CharaId, imageId, "iconSlot" + (mimicPlayerID + 1), pos, iconRoot.transform.localScale );
								IconDictionary[ "iconSlot" + (mimicPlayerID + 1) ].SetActive(true);
								if( switchFlag )
								{
									// After a shift, the slot drawn into is turned on and the
									// entry's own slot is turned off. switchFlag is cleared so
									// later entries are not shifted.
									PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon"  + (mimicPlayerID + 1),	true );
									PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon"  + (playerID      + 1),	false);
									switchFlag = false;
								}
							}
						}
						else if( Toolbox.BlueToothConnector.IsMultiplay )
						{
							//	プレイヤー名の格納
							PartsRootDictionary[ screenName ].SetChildText( "ResultNameText" + (mimicPlayerID + 1) + "1",	Mirabex.Data.Multiplay.MultiPlayers[ playerID ].UserName													);
							//	ラックポイントの計算。
							PartsRootDictionary[ screenName ].SetChildText( "ResultNameText" + (mimicPlayerID + 1) + "2",	Toolbox.SystemText.Get( "screen_home_03" ) + (Mirabex.Data.Multiplay.MultiPlayers[	playerID ].Character1.LuckPoint + Mirabex.Data.Multiplay.MultiPlayers[ playerID ].Character1.LuckBonusPoint ) );

							//	アイコンの画像を格納
							if( iconRoot != null )
							{
								// These are the same steps as the network branch, reading from the
								// local multiplayer list instead.
								iconRoot.Sprite.spriteName =  Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.Multiplay.MultiPlayers[ playerID ].Character1.CharaId ].ImageId.ToString();
								Vector3 pos				=	new Vector3( iconRoot.transform.localPosition.x, iconRoot.transform.localPosition.y, -30 );		//	奥行は-30に固定
								int imageId				=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.Multiplay.MultiPlayers[ playerID ].Character1.CharaId ].ResourceIdInt();
								//	残ったアイコンは作る予定がないためSetCardIconを使用
								SetCardIcon( Mirabex.Data.Multiplay.MultiPlayers[ playerID ].Character1.CharaId, imageId, "iconSlot" + (mimicPlayerID + 1), pos, iconRoot.transform.localScale );
								IconDictionary[ "iconSlot" + (mimicPlayerID + 1) ].SetActive(true);
								if( switchFlag )
								{
									PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon"  + (mimicPlayerID + 1),	true );
									PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon"  + (playerID      + 1),	false);
									switchFlag = false;
								}
							}
						}
					}
					else
					{
						// A repeat entry only hides its own ResultIcon; its name texts are left as
						// they are.
						PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon" + (playerID + 1),	false	);
					}
					
					//	マルチのプレイヤーのリストを取得する再処理
					if( Toolbox.PhotonConnector.IsMultiplay )
					{
						//	プレイヤーの番号の格納
						playerNumList.Add( Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID ].PlayerNumber );
						// Looks ahead one entry. If the next player's number has not been
						// collected yet, the next pass draws it; otherwise the next pass hides it.
						if( playerID + 1 < Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count )
						{						
							//	次の人が未登録の場合
							if( playerNumList.IndexOf( Mirabex.Data.NetworkMultiPlay.PlayerCharacters[ playerID + 1 ].PlayerNumber ) < 0 )
							{
								//	先頭以外がいない場合は先頭とスイッチング
								if( playerID == 2 && playerFlag == false )
								{
									// The shift fires only when entry 2 was hidden and entry 3 is
									// new, so entry 3 is drawn into slot 3.
									switchFlag	=	true;
								}
								
								playerFlag = true;
							}
							//	既に登録済みの場合は表示しない
							else
							{
								playerFlag = false;
							}
						}
					}
					else if( Toolbox.BlueToothConnector.IsMultiplay )
					{
						//	プレイヤーの番号の格納
						playerNumList.Add( Mirabex.Data.Multiplay.MultiPlayers[ playerID ].PlayerNumber );
						// Mirrors the look-ahead above for the local multiplayer list.
						if( playerID + 1 < Mirabex.Data.Multiplay.MultiPlayers.Count )
						{						
							//	次の人が未登録の場合
							if( playerNumList.IndexOf( Mirabex.Data.Multiplay.MultiPlayers[ playerID + 1 ].PlayerNumber ) < 0 )
							{
								//	先頭以外がいない場合は先頭とスイッチング
								if( playerID == 2 && playerFlag == false )
								{
									switchFlag	=	true;
								}
								
								playerFlag = true;
							}
							//	既に登録済みの場合は表示しない
							else
							{
								playerFlag = false;
							}
						}
					}
				}
			}
			else
			{
				//	ユーザー名の格納
				PartsRootDictionary[ screenName ].SetChildText( "ResultNameText11",	Mirabex.Data.UserStatus.UserName );

				// Single play fills the banner from the first character of the deck in use, and
				// slots 2 to 4 are hidden below.
				var charaData	=	Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckFirstCharacter;
				//	ラックポイントの格納
				PartsRootDictionary[ screenName ].SetChildText( "ResultNameText12",	Toolbox.SystemText.Get( "screen_home_03" ) + ( charaData.LuckPoint + charaData.LuckBonusPoint ) );

				//	アイコンの中心点
				GarbezaUIParts iconRoot	=	PartsRootDictionary[ screenName ].GetUIParts( "ResultIcon1" );
				
				//	アイコンの画像を格納
				if( iconRoot != null )
				{
					iconRoot.Sprite.spriteName =  Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckFirstCharacter.CharaId ].ImageId.ToString();
					Vector3 pos				=	new Vector3( iconRoot.transform.localPosition.x, iconRoot.transform.localPosition.y, -30 );		//	奥行は-30に固定
					int imageId				=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckFirstCharacter.CharaId ].ResourceIdInt();
					SetCardIcon( Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckFirstCharacter.CharaId, imageId, "iconSlot1", pos, iconRoot.transform.localScale );
					IconDictionary["iconSlot1"].SetActive(true);
				}
				//	キャラクターは１人なのでそれ以外のアイコンを消す
				PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon2",	false );
				PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon3",	false );
				PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon4",	false );
			}
			
			// Result2 is shown and the reward chain starts in both single play and multiplayer.
			PartsRootDictionary[ screenName ].SetActive( true );
			ChainAnimationResultTitle();			//	クエストリザルト勝利の回想
		}
	}
	
	/// <summary>通常のクエストリザルト勝利回想</summary>
	private void ChainAnimationResultTitle()
	{
		//	アイコンを貼ったスクリーンの取得
		string screenName		=	PrefabName.Result2.ToString();
		// Plays Result2's background over frames 0 to 17; its end calls ChainAnimationClearBonus,
		// which begins the reward chain. The second animation runs alongside with no callback, so
		// it does not affect the order of steps.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	背景の状態アニメーション
			float startFrame	=	0.0f;
			float endFrame		=	17.0f;
			
			string backgroundName = "ResultBG";
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( backgroundName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( backgroundName, ChainAnimationClearBonus );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( backgroundName, false );
			PartsRootDictionary[ screenName ].SetActive( true );
		}
		
		//	モノクマの状態アニメーション
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			float startFrame	=	0.0f;
			float endFrame		=	16.0f;
			string backgroundName = "Result_monokuma";
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( backgroundName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( backgroundName, false );
			PartsRootDictionary[ screenName ].SetActive( true );
		}
	}
	
	/// <summary>クエストの取得報酬演出</summary>
	/// <param name="info">クエストの取得報酬情報</param>
	/// <param name="partsName">クエストの報酬のプレハブ索引名</param>
	/// <param name="nextCallBack">次の報酬画像に処理が移る処理</param>
	/// <param name="getCallBack">獲得から少し経過したのちに報酬画像に処理が移る処理</param>
	private void SetChainAnimationBonus( QuestResultRewardInfo info, string partsName, SsSprite.AnimationCallback nextCallBack, SsSprite.AnimationCallback getCallBack )
	{
		//	演出を表示する画面の取得
		string screenName		=	PrefabName.Result2.ToString();
		// Rewards of type parts, money or card swap the "item" sprite of the named part to the
		// reward picture and play the get SE. They then run frames 0 to 55 and call getCallBack. A
		// parts picture is item_L_ plus the parts' GetPicId. Any other type runs frames 69 to 89
		// and calls nextCallBack, skipping the get step. Example: a money reward on ResultItem1
		// shows item_L_16 and then goes to ChainAnimationClearBonusGet.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	アニメーションのフレームの指定
			float startFrame		=	69.0f;
			float endFrame			=	89.0f;
			
			//	ボーナスの要素が”獲得報酬パーツ”かどうか
			if( info.Type == QuestResultRewardInfo.nRewardType.nParts )
			{
				//	フレームを通常ボーナスに演出を調整する
				startFrame			=	0.0f;
				endFrame			=	55.0f;
				//	アイコン名を格納し
				string iconName		=	"item_L_";
				//	パーツIDによって絵を差し替える
				iconName		+=	Mirabex.Data.Static.PartsParam.DataList[ (PartsId)info.Id ].GetPicId();
				
				//	獲得したパーツの画像に差し替え
				GarbezaUIParts partsRoot	=	PartsRootDictionary[ screenName ].GetUIParts( partsName );
				if( partsRoot != null )
				{
					SsPart	ssPart	=	partsRoot.SsAnim.GetPart( "item" );
					SpriteStudioAnimUtility.SetSSUVRect( ssPart, iconName, true );
				}
				
				//	フレームの停止した後の処理を調整するために格納
				PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( partsName, getCallBack );
				
				//	獲得SEの再生
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}
			//	獲得報酬が”ゲーム内通貨”かどうか
			else if( info.Type == QuestResultRewardInfo.nRewardType.nMoney )
			{
				//	フレームを通常ボーナスに演出を調整する
				startFrame			=	0.0f;
				endFrame			=	55.0f;
				
				string iconName		=	"item_L_16";
				
				//	お金の画像に差し替え
				GarbezaUIParts partsRoot	=	PartsRootDictionary[ screenName ].GetUIParts( partsName );
				if( partsRoot != null )
				{
					SsPart	ssPart	=	partsRoot.SsAnim.GetPart( "item" );
					SpriteStudioAnimUtility.SetSSUVRect( ssPart, iconName, true );
				}
				
				//	フレームの停止した後の処理を調整するために格納
				PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( partsName, getCallBack );
				
				//	獲得SEの再生
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}
			//	獲得報酬が”獲得報酬カード”かどうか
			else if( info.Type == QuestResultRewardInfo.nRewardType.nCharacter )
			{
				//	フレームを通常ボーナスに演出を調整する
				startFrame			=	0.0f;
				endFrame			=	55.0f;
				
				CharacterParam cp				=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)info.Id ];
				RarityId rarity					=	cp.RarityId;
				
				//	レアリティによって絵を差し替える
				string iconName					=	"card_L_03";		//	初期型
				if( rarity == RarityId.Rp ||
					rarity == RarityId.SR ||
					rarity == RarityId.SRp )
				{
					iconName					=	"card_L_02";		//	中堅型
				}
				else if( cp.IsEnableDeck == false )
				{
					//	合成用カードの場合、絵を差し替える
					if( cp.ComposeAttackPoint ||
						cp.ComposeHitPoint ||
						cp.ComposeSpeedPoint )
					{
						iconName				=	"card_L_01";		//	妖刀型(妖刀)
					}
				}
				
				//	獲得したカードの画像に差し替え
				GarbezaUIParts partsRoot	=	PartsRootDictionary[ screenName ].GetUIParts( partsName );
				if( partsRoot != null )
				{
					SsPart	ssPart	=	partsRoot.SsAnim.GetPart( "item" );
					SpriteStudioAnimUtility.SetSSUVRect( ssPart, iconName, true );
				}
				
				//	フレームの停止した後の処理を調整するために格納
				PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( partsName, getCallBack );
				
				//	獲得SEの再生
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}
			else
			{
				//	何もなかったら次に行かせるフレームを調整する処理
				startFrame			=	69.0f;
				endFrame			=	89.0f;
                PartsRootDictionary[screenName].SetSpriteAnimationFinishCallBack(partsName, nextCallBack);
            }
			//	画像のセットが完了した段階で実際に進行させる処理を書き込む
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( partsName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( partsName, false );
		}
	}
		
	/// <summary>クリアボーナスの報酬演出</summary>
	private void ChainAnimationClearBonus( SsSprite sprite )
	{
		// First reward step: the clear reward on ResultItem1. After it come the speed reward, then
		// luck rewards 1 to 4, then the tap stop ShowScreenTouch1.
		SetChainAnimationBonus( Result.RewardClear, "ResultItem1", ChainAnimationSpeedBonus, ChainAnimationClearBonusGet );
	}
	
	/// <summary>クリアボーナスの報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationClearBonusGet( SsSprite sprite )
	{
		//	演出を表示する画面の取得
		string screenName		=	PrefabName.Result2.ToString();
		// Plays ResultClear1 over frames 0 to 19 when the clear reward has a nonzero type, or over
		// 0 to 0 when it has none. It then moves on to the speed reward.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( Result.RewardClear.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
			}
			
			string clearName		=	"ResultClear1";
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( clearName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( clearName, ChainAnimationSpeedBonus );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( clearName, false );
		}
	}

	/// <summary>クリアボーナスの報酬演出後の速報酬演出</summary>
	private void ChainAnimationSpeedBonus( SsSprite sprite )
	{
		// Speed reward on ResultItem2. With no reward it goes straight to luck bonus 1; otherwise
		// it goes through ChainAnimationSpeedBonusGet first.
		SetChainAnimationBonus( Result.RewardSpeed, "ResultItem2", ChainAnimationLuckBonus1, ChainAnimationSpeedBonusGet );
	}
	
	/// <summary>速報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationSpeedBonusGet( SsSprite sprite )
	{
		//	演出を表示する画面の取得
		string screenName		=	PrefabName.Result2.ToString();
		// Same as the clear get step, but on ResultClear2 and continuing to luck bonus 1.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( Result.RewardSpeed.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
			}
			
			string speedName		=	"ResultClear2";
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( speedName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( speedName, ChainAnimationLuckBonus1 );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( speedName, false );
		}
	}

	/// <summary>マルチ時に表示されていないアイコンの報酬演出をスキップする命令群</summary>
	private void LuckBonusSkipper( int bonusNum )
	{
		// The chain callbacks ignore their sprite argument, so null is passed. Example:
		// ChainAnimationLuckBonus4 passes 5, which falls to default and opens the tap stop.
		SsSprite sprite	=	null;
		
		switch( bonusNum )
		{
		//	フレンド2の時
		case 2:
			ChainAnimationLuckBonus2( sprite );
			break;
		//	フレンド3の時
		case 3:
			ChainAnimationLuckBonus3( sprite );
			break;
		//	フレンド4の時
		case 4:
			ChainAnimationLuckBonus4( sprite );
			break;
		default:
			//	画面タッチ待ちへ
			ShowScreenTouch1( sprite );
			break;
		}
	}
	
	/// <summary>速報酬演出後のフレンドボーナス1の報酬演出</summary>
	private void ChainAnimationLuckBonus1( SsSprite sprite )
	{
		//	マルチ時にフレンド1が存在しない場合フレンド2の報酬演出まで飛ばす処理
		if( Mirabex.Data.UserStatus.IsSelectQuestMulti &&
			playerNumList.IndexOf( 1 ) < 0 ) 
		{
			// Reached in multiplayer when no collected PlayerNumber is 1. Single play always shows
			// bonus 1. If that bonus has no reward, nextCallBack ChainAnimationLuckBonus2 runs,
			// finds no 2, 3 or 4 in the empty playerNumList and skips through to the tap stop.
			LuckBonusSkipper( 2 );
		}
		else
		{
			//	クエスト報酬演出にフレンド1のラック情報を格納
			SetChainAnimationBonus( Result.GetLuckRewardInfo( 1, 1 ), "ResultItem3",ChainAnimationLuckBonus2, ChainAnimationLuckBonus1Get );
		}
	}
	
	/// <summary>フレンドボーナス1の報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationLuckBonus1Get( SsSprite sprite )
	{
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// GetLuckRewardInfo gets the same arguments the matching reward step used, so this
			// step judges the same reward.
			QuestResultRewardInfo info	=	Result.GetLuckRewardInfo( 1, 1 );

			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( info.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}

            // Single play ends the luck chain after bonus 1 and opens the tap stop. Multiplayer
            // continues to bonus 2.
            if (Mirabex.Data.UserStatus.IsSelectQuestMulti) {
                var clearName = "ResultClear3";
                PartsRootDictionary[screenName].SetSpriteAnimationFrameRange(clearName, startFrame, endFrame, false);
                PartsRootDictionary[screenName].SetSpriteAnimationFinishCallBack(clearName, ChainAnimationLuckBonus2);
                PartsRootDictionary[screenName].PlaySpriteAnimation(clearName, false);
            }
            else {
                var clearName = "ResultClear3";
                PartsRootDictionary[screenName].SetSpriteAnimationFrameRange(clearName, startFrame, endFrame, false);
                PartsRootDictionary[screenName].SetSpriteAnimationFinishCallBack(clearName, ShowScreenTouch1);
                PartsRootDictionary[screenName].PlaySpriteAnimation(clearName, false);
            }
		}
	}
	
	/// <summary>フレンドボーナス2の報酬演出</summary>
	private void ChainAnimationLuckBonus2( SsSprite sprite )
	{
		//	マルチ時にフレンド2が存在しない場合フレンド3の報酬演出まで飛ばす処理
		if( playerNumList.IndexOf( 2 ) < 0 ) 
		{
			// There is no multiplayer guard here. In single play playerNumList is empty, so bonus
			// 2, 3 and 4 all skip in turn.
			LuckBonusSkipper( 3 );
		}
		else
		{
			SetChainAnimationBonus( Result.GetLuckRewardInfo( 2, 1 ), "ResultItem4", ChainAnimationLuckBonus3, ChainAnimationLuckBonus2Get );
		}
	}
	
	/// <summary>フレンドボーナス2の報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationLuckBonus2Get( SsSprite sprite )
	{
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// Same get step for player 2, on ResultClear4 and then bonus 3. Player 3 uses
			// ResultClear5, and player 4 uses ResultClear6 before the tap stop.
			QuestResultRewardInfo info	=	Result.GetLuckRewardInfo( 2, 1 );

			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( info.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}

			string clearName		=	"ResultClear4";
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( clearName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( clearName, ChainAnimationLuckBonus3 );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( clearName, false );
		}
	}
	
	/// <summary>フレンドボーナス3の報酬演出</summary>
	private void ChainAnimationLuckBonus3( SsSprite sprite )
	{
		//	マルチ時にフレンド3が存在しない場合フレンド4の報酬演出まで飛ばす処理
		if( playerNumList.IndexOf( 3 ) < 0 ) 
		{
			LuckBonusSkipper( 4 );
		}
		else
		{
			SetChainAnimationBonus( Result.GetLuckRewardInfo( 3, 1 ), "ResultItem5", ChainAnimationLuckBonus4, ChainAnimationLuckBonus3Get );
		}
	}
	
	/// <summary>フレンドボーナス3の報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationLuckBonus3Get( SsSprite sprite )
	{
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			QuestResultRewardInfo info	=	Result.GetLuckRewardInfo( 3, 1 );

			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( info.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}

			string clearName		=	"ResultClear5";
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( clearName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( clearName, ChainAnimationLuckBonus4 );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( clearName, false );
		}
	}

	/// <summary>フレンドボーナス4の報酬演出</summary>
	private void ChainAnimationLuckBonus4( SsSprite sprite )
	{
		//	マルチ時にフレンド4が存在しない場合画面タッチ待ちまで飛ばす処理
		if( playerNumList.IndexOf( 4 ) < 0 ) 
		{
			// 5 matches no case in LuckBonusSkipper, so it falls to ShowScreenTouch1.
			LuckBonusSkipper( 5 );
		}
		else
		{
			// Last reward step: both the next and the get path end at the tap stop.
			SetChainAnimationBonus( Result.GetLuckRewardInfo( 4, 1 ), "ResultItem6", ShowScreenTouch1, ChainAnimationLuckBonus4Get );
		}
	}
	
	/// <summary>フレンドボーナス4の報酬演出後のカードアイコン演出</summary>
	private void ChainAnimationShowLuckBonusCardIcon4( SsSprite sprite )
	{
		//	演出を表示する画面の取得
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	アニメーションのフレームの指定
			string animName			=	"ResultItem6";
			float startFrame		=	33.0f;
			float endFrame			=	55.0f;
			//	フレーム再生
			IconDictionary[ animName ].SetActive( true );
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( animName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( animName, ChainAnimationClearBonusGet );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( animName, false );
		}
	}
	
	/// <summary>フレンドボーナス4の報酬演出後の獲得時報酬演出</summary>
	private void ChainAnimationLuckBonus4Get( SsSprite sprite )
	{
		//	演出を表示する画面の取得
		string screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			QuestResultRewardInfo info	=	Result.GetLuckRewardInfo( 4, 1 );

			//	アニメーションのフレームの指定
			float startFrame		=	0.0f;
			float endFrame			=	0.0f;
			
			//	報酬があるかどうか
			if( info.Type != 0 )
			{
				//	フレームを獲得時報酬に演出を調整する
				endFrame			=	19.0f;
				MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			}

			string clearName		=	"ResultClear6";
			
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( clearName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( clearName, ShowScreenTouch1 );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( clearName, false );
		}
	}

	/// <summary>リザルト勝利画面の画面遷移用の画面を準備する</summary>
	private void ShowScreenTouch1( SsSprite sprite )
	{
		// Arms the shared ScreenTouch button for the first stop. The same button is re-armed later
		// with other delegates, so the Show method that ran last decides what a tap does.
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton touchButton	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( touchButton != null )
			{
				touchButton.OnTapDelegate	=	TappedScreenTouch1;
				touchButton.Disable			=	false;
				
				PartsRootDictionary[ screenName ].SetActive( true );
			}
		}
	}
	private void TappedScreenTouch1( GameObject obj )
	{
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton touchButton	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( touchButton != null )
			{
				// The button is disabled and hidden before moving on, so further taps do nothing
				// until the next stop re-arms it.
				touchButton.Disable			=	true;
			
				PartsRootDictionary[ screenName ].SetActive( false );
				
				//	獲得結果の画面へ
				ChainAnimationResultTitleAfter( false );
			}
		}
	}

	/// <summary>報酬演出後の獲得結果画面の表示</summary>
	private void ChainAnimationResultTitleAfter( bool is_raid_loss = false )
	{
		// Plays Result3's background over frames 0 to 17, ending in ChainAnimationInitResultAfter.
		// It also hides the six item slots and three labels so the summary fills in step by step,
		// and hides a child of Result2.
		string screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	背景アニメーションの格納
			float startFrame		=	0.0f;
			float endFrame			=	17.0f;
			
			string backgroundName = "ResultBG";
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( backgroundName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( backgroundName, ChainAnimationInitResultAfter );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( backgroundName, false );
			PartsRootDictionary[ screenName ].SetActive( true );
		}
		
		//	モノクマの状態アニメーションの格納
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			float startFrame		=	0.0f;
			float endFrame			=	16.0f;
			string backgroundName	=	"Result_monokuma";
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( backgroundName, startFrame, endFrame, false );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( backgroundName, false );
			PartsRootDictionary[ screenName ].SetActive( true );
		}
		
		//	非表示にするオブジェクト
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	アイテムの6個を消す
			for( int itemCount = 1; itemCount <= RESULT_ITEM_NUM; itemCount++ )
			{
				PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultItem" + itemCount, false );
			}
			//	獲得テキストを非表示
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextExp",	false );
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextItem",	false );
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextMoney",	false );
		}
		//	Result2のモノクマを非表示
		screenName		=	PrefabName.Result2.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// FindChild returns null when the child is missing, so Result2 must contain this
			// child.
			PartsRootDictionary[ screenName ].transform.FindChild( "Result_monokuma" ).gameObject.SetActive( false );
		}
	}
	
	/// <summary>背景アニメーション終了後の処理</summary>
	private void ChainAnimationInitResultAfter( SsSprite sprite )
	{
		string screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// The item slots are hidden again once the background ends, before
			// ChainAnimationChangeResult fills them.
			for( int itemCount = 1; itemCount <= RESULT_ITEM_NUM; itemCount++ )
			{
				PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultItem" + itemCount, false );
			}
		}

		//	ボーナス表示終了後に画面切り替え
		ChainAnimationChangeResult();
	}
	
	/// <summary>獲得結果画面への切り替え</summary>
	private	void ChainAnimationChangeResult()
	{
		//	報酬演出の画面を非表示
		string screenName		=	PrefabName.Result2.ToString();
		// Switches from Result2 to Result3 and fills the summary. It shows the quest and stage
		// names, money, experience, and one held card frame per gained card.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			PartsRootDictionary[ screenName ].SetActive( false );
		}
		
		//	獲得結果の画面を表示
		screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			string questName		=	string.Empty;
			string stageName		=	string.Empty;

			//	クエストとステージの取得
			if( !Mirabex.Data.UserStatus.IsSelectQuestEvent )
			{
				// The tables are chosen by IsSelectQuestEvent, and the selected chapter and quest
				// IDs must exist in the chosen table.
				questName			=	Mirabex.Data.Static.QuestChapterParam.ChapterInfoList[Mirabex.Data.UserStatus.SelectQuestChapterId].ChapterName;
				stageName			=	Mirabex.Data.Static.QuestParam.QuestParamListNumber[ Mirabex.Data.UserStatus.SelectQuestId ].StageName;
			}
			else
			{
				questName			=	Mirabex.Data.Static.EventQuestChapterParam.ChapterInfoList[Mirabex.Data.UserStatus.SelectQuestChapterId].ChapterName;
				stageName			=	Mirabex.Data.Static.EventQuestParam.QuestParamListNumber[ Mirabex.Data.UserStatus.SelectQuestId ].StageName;
			}
			
			//	クエストとステージ名の格納
			PartsRootDictionary[ screenName ].SetChildText( "ResultTextQuestName", questName + "\n" + stageName );
			
			//	獲得したお金の格納
			PartsRootDictionary[ screenName ].SetChildText( "ResultNumMoney", Result.Money.ToString() );
			//	獲得した経験値の格納
			PartsRootDictionary[ screenName ].SetChildText( "ResultNumExp", Result.Exp.ToString() );

			PartsRootDictionary[ screenName ].SetActive( true );
			
			//	初期段階でアイコンに画像を格納する
			QuestResultGetCharacterInfo[] questResultGetCharacterInfoList	=	Result.GetCharacterInfoList;
			if( questResultGetCharacterInfoList != null )
			{
				//	取得キャラが15体以下の場合
				int iconCount		=	questResultGetCharacterInfoList.Length; 
				// Example: 20 gained cards fill only ResultIcon1..15.
				if( RESULT_ICON_NUM < iconCount )
				{
					iconCount		=	RESULT_ICON_NUM;					//	バグ防止で15体以上のアイコン差し替えを防ぐ
				}
				
				//	情報を参照して、アイコンを作成するための中身を作る
				for( int iconId = 1; iconId <= iconCount; iconId++ )
				{
					// Each pass picks the small card picture, then holds ResultIcon{n} at frame 40
					// with a 40-to-40 range. SetCardGetAnimationFrame later plays 40 to 65 for one
					// card at a time.
					int questResultGetCharacterInfoListId					=	iconId;
					
					int questResultGetCharacterInfoCharaId					=	questResultGetCharacterInfoList[ questResultGetCharacterInfoListId - 1 ].CharacterMId;
					RarityId rarity											=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].RarityId;
					
					//	レアリティによってカードの絵を差し替える
					string iconName											=	"card_S_02";		//	初期型
					// && binds tighter than ||, so this reads: not usable in a deck and at least
					// one of the three compose flags set. Unlike the large picture, this test runs
					// before rarity, so such a card gets card_S_01 whatever its rarity. N, Np and
					// R get card_S_03, and every other card gets card_S_02.
					if( Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].IsEnableDeck	== false &&
						Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].ComposeAttackPoint == true  ||
						Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].IsEnableDeck	== false &&
						Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].ComposeHitPoint == true  ||
						Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].IsEnableDeck	== false &&
						Mirabex.Data.Static.CharacterParamList.List[ (CharaId)questResultGetCharacterInfoCharaId ].ComposeSpeedPoint == true )
					{
						iconName											=	"card_S_01";		//	妖刀型(妖刀)
					}
					else if( rarity == RarityId.N  ||
						     rarity == RarityId.Np ||
							 rarity == RarityId.R )
					{
						iconName											=	"card_S_03";		//	中堅型
					}
					
					//	テーブルに格納されたキャラのIDを参照
					GarbezaUIParts iconRoot	=	PartsRootDictionary[ screenName ].GetUIParts( "ResultIcon" + iconId );

					//	アイコンの中心点に画像を格納
					if( iconRoot != null )
					{
						SsPart	ssPart	=	iconRoot.SsAnim.GetPart( "card" );
						SpriteStudioAnimUtility.SetSSUVRect( ssPart, iconName, true );
					}
					
					//	獲得演出の開始フレームで止めておく
					PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( "ResultIcon" + iconId, 40, 40, false );
					//	獲得したカードの枚数分だけ表示する
					PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultIcon" + iconId,	true );
					//	フレーム再生
					PartsRootDictionary[ screenName ].PlaySpriteAnimation( "ResultIcon" + iconId, false );
				}
			}
			
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextExp",	true );
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextItem",	true );
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultTextMoney",	true );

			//	獲得パーツとカードの段階演出
			ChainAnimationResultAfterIcon();
		}
	}
	
	/// <summary>獲得パーツとカードの段階演出:開始時の動作</summary>
	private void ChainAnimationResultAfterIcon()
	{		
		//	パーツ登録始め
		resultItems				=	Result.GetPartsInfoList;
		if( resultItems != null )
		{
			//	獲得パーツ数を格納
			itemLength			=	resultItems.Length;
			ChainAnimationResultAfterIconChange1();
		}
		else
		{
			//	獲得したカード一覧を取得確認に移る
			CheckCardGetLength();
		}
	}
	
	/// <summary>獲得パーツの段階演出:制御1を起動</summary>
	private void ChainAnimationResultAfterIconChange1()
	{
		// itemPointer counts the parts shown and is one-based after the increment, so it names
		// both the slot and the array entry. Example with 2 parts: 0→1 fills ResultItem1 from
		// entry 0, 1→2 fills ResultItem2 from entry 1, then 2 equals itemLength and the cards
		// begin.
		if( itemPointer < itemLength )														//	獲得したパーツ数未満になるまで処理する
		{
			itemPointer++;																	//	配列参照時に使う格納ポインタの取得
			QuestResultGetPartsInfo resultItem			=	resultItems[ itemPointer - 1 ];	//	獲得したパーツの中から一つ抜き出し
			ChainAnimationResultAfterIconChange2( resultItem );								//	新規処理の実行
		}
		else
		{
			//	獲得したカード一覧を取得確認に移る
			CheckCardGetLength();
		}
	}
	
	/// <summary>獲得パーツの段階演出:制御2を起動</summary>
	/// <param name="resultItem">獲得できるパーツ情報</param>
	private	void ChainAnimationResultAfterIconChange2( QuestResultGetPartsInfo resultItem )
	{
		//	パーツに割り当てられている絵に差し替える
		string iconName					=   "item_L_";
		// The slot picture name is item_L_ plus the parts' GetPicId, as in the reward step.
		iconName						+=	Mirabex.Data.Static.PartsParam.DataList[ resultItem.id ].GetPicId();						//	パーツIDによって絵を差し替える
		
		string screenName				=	PrefabName.Result3.ToString();
		
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	テーブルに格納されたパーツのIDを参照
			GarbezaUIParts iconRoot		=	PartsRootDictionary[ screenName ].GetUIParts( "ResultItem" + itemPointer );
			if( iconRoot != null )
			{
				iconRoot.Sprite.spriteName = iconName;
			}
			
			PartsRootDictionary[ screenName ].SetActiveSpecifiedObject( "ResultItem" + itemPointer, true );
			// ResultNumItem{n} shows the count. The next part is handled by calling back into
			// Change1, so the call depth grows by two for each part.
			PartsRootDictionary[ screenName ].SetChildText( "ResultNumItem" + itemPointer, resultItem.Count.ToString() );
			
			ChainAnimationResultAfterIconChange1();
		}
	}
	
	/// <summary>獲得したキャラクター一覧を取得確認群</summary>
	private void CheckCardGetLength()
	{
		// The card count is capped at RESULT_ICON_NUM, like the summary slots. With cards, the
		// first staging starts after a WAIT_TIME pause; with a null list, the end step comes next.
		resultCharacters					=	Result.GetCharacterInfoList;						//	クエストで獲得できるカード
		if( resultCharacters != null )
		{
			characterLength					=	resultCharacters.Length;							//	獲得できる枚数の取得
			if( RESULT_ICON_NUM < characterLength )
			{
				characterLength				=	RESULT_ICON_NUM;									//	限界カード枚数を制限する
			}
			
			//	少し待機してからカードの獲得演出を開始する
			StartCoroutine( CardGetAnimationFinishedWait() );
		}
		else
		{
			//	獲得できるカードがない場合はリザルト完了画面を表示する
			ShowBeforeResultFinishScreenTouch();
		}
	}
		
	/// <summary>カードの獲得演出の段階作成</summary>
	private	void BranchCardGetStaging()
	{
		//	演出済みのカード数が獲得したキャラクター数未満の場合
		if( characterPointer < characterLength )
		{
			// Uses the same one-based pointer scheme as the parts: characterPointer names
			// ResultIcon{n}, iconRoot{n} and array entry n-1. resultCharacter holds the current
			// card for the new-or-owned check.
			characterPointer++;
			resultCharacter		=	resultCharacters[ characterPointer - 1 ];
			
			//	1枚分の獲得演出を行う
			SetCardGetAnimationFrame();
		}
		//	全てのカードの演出が終わった場合
		else
		{
			//	獲得報酬最終ページを表示する
			ShowBeforeResultFinishScreenTouch();
		}
	}
	
	
	/// <summary>結果完了前の画面を表示する</summary>
	private void ShowBeforeResultFinishScreenTouch()
	{
		string screenName				=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			//	獲得結果の画面を表示
			PartsRootDictionary[ screenName ].transform.parent.parent.parent.gameObject.SetActive( true );
		
			TappedBeforeScreenTouchFinished(null);
		}
	}
	
	/// <summary>結果完了前の画面タッチを有効にする</summary>
	private void ShowScreenTouchBeforeResultFinish()
	{
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.OnTapDelegate	=	TappedBeforeScreenTouchFinished;
				button.Disable			=	false;
				
				PartsRootDictionary[ screenName ].SetActive( true );
			}
		}
	}
	
	/// <summary>結果完了前の画面タッチ後の挙動群</summary>
	private void TappedBeforeScreenTouchFinished( GameObject obj )
	{
		//	タッチを無効にして完了のタッチ待ちへ
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.Disable		=	true;
				
				PartsRootDictionary[ screenName ].SetActive( false );
				// Leads to the final stop, whose tap leaves the screen.
				ShowResultFinishScreenTouch();
			}
		}
	}
	
	/// <summary>カードの獲得する演出アニメーション</summary>
	private void SetCardGetAnimationFrame()
	{
		string screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// Plays ResultIcon{n} from its held frame 40 through 65, and its end calls
			// CardGetAnimationFinishCallBack. The object three levels up is reactivated because an
			// earlier new-card reveal turns it off.
			MenuAudioManager.Play( MenuAudioManager.MenuSE.Get );
			
			//	獲得しましたと見られる演出
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( "ResultIcon" + characterPointer, 40, 65, false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( "ResultIcon" + characterPointer, CardGetAnimationFinishCallBack );
			PartsRootDictionary[ screenName ].PlaySpriteAnimation( "ResultIcon" + characterPointer, false );

			//	獲得しましたと見られる演出(5/14追加)
			PartsRootDictionary[ screenName ].transform.parent.parent.parent.gameObject.SetActive( true );
			PartsRootDictionary[ screenName ].SetActive( true );
		}
	}
	
	/// <summary>カードの獲得する演出アニメーション終了後の制御センター関数</summary>
	private void CardGetAnimationFinishCallBack( SsSprite sprite )
	{
		//	アニメーションが終了したことによるコールバック破棄
		string screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// The finish callback is cleared first so this card's animation cannot fire it again.
			// An owned card shows its iconRoot and continues after WAIT_TIME. A new card, or any
			// card while the dev_a debug flag is set, gets the full reveal instead.
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( "ResultIcon" + characterPointer, null );

			//	演出画面であるからアイコンを表示させる。
			if( IconDictionary.ContainsKey( ICON_NAME + characterPointer ) )
			{
				//	既に所持しているカードの場合
				if( !resultCharacter.IsNew )
				{
					//	Same character found.
					if( !Toolbox.DebugManager.Programer[ "dev_a" ].flag )
					{
						IconDictionary[ ICON_NAME + characterPointer ].SetActive( true );
						StartCoroutine( CardGetAnimationFinishedWait() );
					}
					else
					{
						ShowFirstGetCard();
					}
				}
				//	初見であるので、新規演出を開始する。
				else
				{
					//	New character found.
					ShowFirstGetCard();
				}
			}
		}
	}
	
	/// <summary>次のカード獲得演出までの待機</summary>
	private IEnumerator CardGetAnimationFinishedWait()
	{
		//	少しだけ待機してから次のカードのカード獲得の演出アニメーションを描く
		yield return new WaitForSeconds( WAIT_TIME );
		
		//	次のカードのカード獲得の演出アニメーションを作る
		BranchCardGetStaging();
		
		yield return 0;
	}
	
	/// <summary>新規カード獲得の場合の演出</summary>
	private void ShowFirstGetCard()
	{
		//	獲得結果の画面を一時的に非表示にする
		string screenName		=	PrefabName.Result3.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// Hides the summary's upper container during the reveal. SetCardGetAnimationFrame or
			// ShowBeforeResultFinishScreenTouch turns it back on later.
			PartsRootDictionary[ screenName ].transform.parent.parent.parent.gameObject.SetActive( false );
		}
		
		//	新規カード獲得の演出を作り直す
		CreateNewEffect();
		
		//	新規カード獲得の演出開始位置と終了位置を決定
		screenName								=	PrefabName.ResultGet.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// Uses the full range from PartsRootInitInfo, 0 to 149. Its end arms the tap that
			// closes the reveal, and the tap armed meanwhile shortens the range to the last frame.
			PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( "ResultGet", PartsRootInitInfo[ PrefabName.ResultGet ][ "startFrame" ], PartsRootInitInfo[ PrefabName.ResultGet ][ "endFrame" ], false );
			PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( "ResultGet", ShowScreenTouchFinishedGetCard );
			ShowScreenTouchBetweenGetCard();
			
			//	取得キャラクター一覧からキャラクターIDの格納
			int charaId		=	resultCharacters[ characterPointer - 1 ].CharacterMId;
			
			//	カードごとのレアリティの格納
			int rarity		=	(int)Mirabex.Data.Static.CharacterParamList.List[ (CharaId)charaId ].RarityId;
			
			//	レアリティの数だけ星を表示
			for( var starIndex = 0; starIndex < 6; starIndex++ )
			{
				// A star is shown while its index is below the rarity value. For example, if the
				// cast yields 3, RareStar1..3 show and RareStar4..6 are hidden.
				GarbezaUIParts starRoot	=	PartsRootDictionary[ screenName ].GetUIParts( "RareStar" + (starIndex + 1) );
				if( starRoot != null )
				{
					starRoot.gameObject.SetActive( starIndex < rarity );
				}
			}
			
			//	キャラクター名の格納
			PartsRootDictionary[ screenName ].SetChildText( "CharaName", Mirabex.Data.Static.CharacterParamList.List[ (CharaId)charaId ].CharaName );
			
			//	新規カードの絵を読み込む
			GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
			if( bundleLoader == null )
			{
				return; //  AssetBundle管理クラスがない
			}

			int imageId						=	Mirabex.Data.Static.CharacterParamList.List[ (CharaId)charaId ].ResourceIdInt();
			// Example: imageId 42 gives card_00042.
			string strName					=	string.Format( "card_{0:D5}", imageId );		//	取得キャラクターのカード画像名(5桁ゼロ埋め)
			
			//  新規カードのAssetBundle取得のコールバック
			Action<string, AssetBundleHandle> callback = delegate( string str, AssetBundleHandle handle )
			{
				// Each failed step skips the animation and moves on as if the reveal had been
				// closed, showing the card's icon and continuing with the next card.
				if( handle == null )
				{
					TappedScreenTouchFinishedGetCard( null );
					return;	//	取得失敗
				}
				
				AssetBundle bundle 			  =	handle.AssetBundle;
				if( bundle == null )
				{
					TappedScreenTouchFinishedGetCard( null );
					return; //	AssetBundleがない
				}
				
				// The asset inside the bundle is looked up by the same name that was requested,
				// which is card_00000 for the fallback.
				Texture2D tex = bundle.Load( str ) as Texture2D;
				if( tex == null )
				{
					TappedScreenTouchFinishedGetCard( null );
					return; //	テクスチャがない
				}
				
				// The loaded texture replaces the card atlas texture of the ResultGet animation
				// before the animation is shown and played.
				SpriteStudioAnimUtility.SetSSAnimTexture2D( PartsRootDictionary[ screenName ].GetUIParts( "ResultGet" ).SsAnim, tex, Define.KPartsBundleName.MirabexCardAtlasTexture.ToString() ); 
				
				//	新規カードの演出開始
				PartsRootDictionary[ screenName ].SetActive( true );
				PartsRootDictionary[ screenName ].PlaySpriteAnimation( "ResultGet", false );
				
				//	前回読み込んだカード画像を破棄する
				if( beforeAssetBundleDataName != string.Empty )
				{
					// The previous card's bundle is released only after the new texture is in use.
					// This bundle's name is then kept for the next reveal.
					bundleLoader.RemoveBundleData( beforeAssetBundleDataName );
				}
				beforeAssetBundleDataName	=	str;
				
				//  BGMの音量を下げる
				musicFader = gameObject.AddComponent<MusicVolumeFader>();
				musicFader.FadeMusicTrigger( Toolbox.AudioManager.volumeMusic, WAIT_TIME,  0.5f );
				
				//	新規カード獲得SE
            	MenuAudioManager.Play( MenuAudioManager.MenuSE.NewCharacter );
			};

			//  新規カードをAssetBundleから受け取る
			bundleLoader.LoadBundleObject( 
				strName, delegate(AssetBundleHandle handle)
				{
					// A null handle for the card's bundle starts a second load of card_00000. Only
					// that second result reaches the callback, where a failure closes the reveal.
					if( handle == null )
					{
						//  取得できないときはデフォルトのカード画像を読み込む
						bundleLoader.LoadBundleObject( "card_00000", delegate(AssetBundleHandle handle2) 
							{
								callback( "card_00000", handle2 );
							}, ".bytes" );
					}
					else
					{                   
						callback( strName, handle );
					}
				}
                , ".bytes"
			);
		}
	}
	
	/// <summary>新規取得演出を作り直す</summary>
	private void	CreateNewEffect()
	{
		//	一度作成した新規取得演出の解除
		string screenName		=	PrefabName.ResultGet.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			// The old instance is destroyed and its key removed, so each reveal starts from a new
			// instance registered under the same name.
			PartsRootDictionary[ screenName ].DestroyUIObject();
			PartsRootDictionary.Remove( screenName );
		}
		//	新規取得演出の再準備
		MirabexUIUtility.CreateUIPrefabInstance( screenName, PartsRootInitInfo[ PrefabName.ResultGet ], PartsRootDictionary, false );
	}
	
	/// <summary>新規カード獲得演出中の画面タッチを有効にする</summary>
	private void ShowScreenTouchBetweenGetCard()
	{
		
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				// While the reveal plays, a tap goes to TappedScreenTouchBetweenGetCard.
				button.OnTapDelegate	=	TappedScreenTouchBetweenGetCard;
				button.Disable			=	false;
				
				PartsRootDictionary[ screenName ].SetActive( true );
			}
		}
	}
	
	/// <summary>新規カード獲得演出を最終フレームまで飛ばす</summary>
	private void TappedScreenTouchBetweenGetCard( GameObject obj )
	{
		
		
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.Disable			=	true;
				
				PartsRootDictionary[ screenName ].SetActive( false );
			}
			
			screenName		=	PrefabName.ResultGet.ToString();
			if( PartsRootDictionary.ContainsKey( screenName ) )
			{
				// Sets ResultGet's range to its last frame only, 149 to 149. The finish callback
				// is set again so the close tap is still armed when the animation ends.
				PartsRootDictionary[ screenName ].SetSpriteAnimationFinishCallBack( "ResultGet", ShowScreenTouchFinishedGetCard );
				PartsRootDictionary[ screenName ].SetSpriteAnimationFrameRange( "ResultGet", PartsRootInitInfo[ PrefabName.ResultGet ][ "endFrame" ], PartsRootInitInfo[ PrefabName.ResultGet ][ "endFrame" ], false );
			}
		}
	}
	
	/// <summary>新規カード獲得演出の終了時のタップを許可</summary>
	private	void ShowScreenTouchFinishedGetCard( SsSprite sprite )
	{
		//  BGMの音量を徐々に戻す
		musicFader.FadeReturn( -1 ); //  元の音量に戻す
		
		
		//  画面タッチを有効にする
		string screenName		=	PrefabName.ScreenTouch.ToString();
		// Reached when the reveal animation ends, and the next tap closes the reveal.
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.OnTapDelegate	=	TappedScreenTouchFinishedGetCard;
				button.Disable			=	false;
				
				PartsRootDictionary[ screenName ].SetActive( true );
			}
		}
	}
	
	/// <summary>新規カード獲得演出の終了後のタップ完了遷移処理を実行</summary>
	private	void TappedScreenTouchFinishedGetCard( GameObject obj )
	{
		// Closes the reveal and moves on. It hides ResultGet, shows Result3 with its upper
		// container still off, shows iconRoot{n} for the current card and stages the next card.
		// The bundle-load failure paths also land here with a null argument.
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.Disable		=	true;
				
				PartsRootDictionary[ screenName ].SetActive( false );
				
				//	新規カード演出を非表示
				screenName		=	PrefabName.ResultGet.ToString();
				if( PartsRootDictionary.ContainsKey( screenName ) )
				{
					PartsRootDictionary[ screenName ].SetActive( false );
				}
				
				//	獲得結果の画面を表示
				screenName		=	PrefabName.Result3.ToString();
				if( PartsRootDictionary.ContainsKey( screenName ) )
				{
					PartsRootDictionary[ screenName ].SetActive( true );
					//	カード表示枠の親を非表示にする
					PartsRootDictionary[ screenName ].transform.parent.parent.parent.gameObject.SetActive( false );
				}
				
				//	獲得カードのアイコンを表示する
				IconDictionary[ ICON_NAME + characterPointer ].SetActive( true );
				
				//	次のカード獲得演出へ移る
				BranchCardGetStaging();
			}
		}
	}

	/// <summary>獲得カード演出の後のスクリーンタッチ完了演出</summary>
	private	void ShowResultFinishScreenTouch()
	{
		// Final stop: its tap leaves the result screen.
		string screenName		=	PrefabName.ScreenTouch.ToString();
		if( PartsRootDictionary.ContainsKey( screenName ) )
		{
			GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
			if( button != null )
			{
				button.OnTapDelegate	=	TappedResultFinishScreenTouch;
				button.Disable			=	false;
				
				PartsRootDictionary[ screenName ].SetActive( true );
			}
		}
	}
	
	/// <summary>獲得カード演出の後のスクリーンタッチ完了演出の後の挙動</summary>
	private void TappedResultFinishScreenTouch( GameObject obj )
	{
		string screenName		=	PrefabName.ScreenTouch.ToString();
		// This has no ContainsKey check. Its delegate is set only by ShowResultFinishScreenTouch,
		// which runs only when the ScreenTouch part exists.
		GarbezaUICommonButton button	=	PartsRootDictionary[ screenName ].GetButtonComponent( "ScreenTouch" );
		if( button != null )
		{
			// All UI and state is torn down before the next screen is chosen. The raid, rank and
			// friend checks below read only global data, not these fields.
			button.Disable		=	true;
			
			//	画面をオブジェクトスクリプトごと破棄
			DestroyUIPrefabInstance();
			
			//	レイドイベントクエストかどうか
			if( Mirabex.Data.SelectQuestInfo.IsRaidEventQuest )
			{
				StartCoroutine( GetRaidEventResult() );
			}
			else
			{
				// A rank change goes to the level-up screen. An unchanged rank leads to the friend
				// screen or straight home.
				if( Mirabex.Data.UserStatus.Rank == Mirabex.Data.UserStatus.BeforeRank )
				{
					bool isFriend			=	false;
					
					if( Mirabex.Data.UserStatus.SelectHelper != null )
					{
						isFriend			=	Mirabex.Data.UserStatus.SelectHelper.IsFriend;
					}
					
					bool isMulti			= Toolbox.PhotonConnector.IsMultiplay || Toolbox.BlueToothConnector.IsMultiplay || Mirabex.Data.UserStatus.IsSelectQuestMulti;
					// This reads as (not multi and helper not a friend) or (multi and
					// IsThereFriend false). Example: single play with no helper keeps isFriend
					// false and goes to the friend screen, while single play with a friend helper
					// goes home.
					if( !isMulti && !isFriend || isMulti && !Mirabex.Data.Multiplay.IsThereFriend() )
					{
						//	フレンドではない相手がいる場合はフレンド申請画面へ
						Toolbox.UIManager.SetNextScreen( "ScreenMultiResultFriend" );
					}
					else
					{
						//	ホームへ直接戻る
						DestroyUIPrefabInstance();
						// Fades to black, sets the network task to the home request, and changes
						// to the Main scene when the connection ends, whatever the end code.
						UI.FadeOut( WAIT_TIME, Color.black, "FadeGUI", () =>
						    {
			                	Toolbox.NetworkManager.Setup( NetworkManager.Type.ToHome, true );
			                	Toolbox.NetworkManager.SetParam_ToHome();
                				Toolbox.NetworkManager.StartCoroutine( Toolbox.NetworkManager.Connect( (NetworkTaskBase.EndCode code) =>
			            		{
		                        	Toolbox.SceneManager.ChangeScene( "Main" );
						    	} ) );
				    	} );
					}
				}
				else
				{
					//	レベルアップ画面へ
					Toolbox.UIManager.SetNextScreen( "ScreenLevelUp" );
				}
			}
		}
	}
	
	/// <summary>レイドイベントクエストの結果画面へ遷移する</summary>
	/// <returns>The raid event result.</returns>
	private IEnumerator GetRaidEventResult()
	{
		// Chooses the win or lose screen from the raid result. The single yield only makes this
		// usable with StartCoroutine.
		if( Mirabex.Data.DataRaidResult.IsWin )
		{
			//	レイド勝利画面へ
			Toolbox.UIManager.SetNextScreen( "ScreenRaidResultWin" );
		}
		else
		{
			//	レイド敗北画面へ
			Toolbox.UIManager.SetNextScreen( "ScreenRaidResultLose" );
		}
		
		yield return 0;
	}
	
	/// <summary>クエスト結果獲得失敗時</summary>
	private	void	SendResultErrorHandler( NetworkTaskBase.EndCode code )
	{
		if( code == NetworkTaskBase.EndCode.ErrorConnect )
		{
		}
	}
	
	
	
	/// <summary>クエストをプレイごとにポイントを加算する処理</summary>
	private	void	ExecArtLtv( int cvpointedid )
	{
		//  cvpointedが設定されていない場合は送らない
		if( cvpointedid == 0 ) { return; }
		
		// Only nonzero IDs reach the external sendEvent call.
		Partytrack.sendEvent( cvpointedid );
	}
}
