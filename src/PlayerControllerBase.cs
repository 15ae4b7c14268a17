/*
 * Runs one player character's shot in a bouncing battle as a Unity component base: firing,
 * bouncing off stage and enemies, striking idle teammates, using items, taking damage and dealing
 * special-skill damage. A fire method sets speed, gets the first reflection from
 * PlayerBounceController and arms per-frame enemy, friend and item checks. DoTurn or
 * DoSpecialAttack repeats that from each new heading, and StopProc ends the shot and undoes
 * temporary changes. Fields such as speed, attack, bounceBean and the advance-type switch carry
 * state between these calls. Several private methods are reached only by name, through SendMessage
 * or string-based coroutine calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class PlayerControllerBase : MonoBehaviour {

	/// <summary>
	/// Hit-stop length in frames, used by both friendly-fire handlers through StartWaitFrame.
	/// WaitFrame counts each frame as 1/30 s, so 10 frames wait about 0.33 s.
	/// </summary>
	protected int	friendlyFireWaitFrame	= 10;
	protected int	itemUseWaitFrame		= 3;

	protected PlayerStatus					myStatus;				// プレイヤーのステータス

	protected int	tempItemUseState;								// アイテム取得中にSpecialへ遷移した場合に保持する一時的なステートフィールド
	protected int	downForceSpanFrame		= 1;					// デクリメントする頻度（単位フレーム）

	protected BasicCharacterData			myParameter;			// プレイヤーの基本パラメータ
	protected PlayerBounceController		bounce;					// 弾き動作コントローラー
	protected BounceBean					bounceBean;				// 弾きの方向
	protected BondsComboController			bonds;					// 絆コンボコントローラー
	protected CharacterCircle				characterCircle;		// キャラサークルコントローラー
	protected FriendlyFireSkillController	friendlyFireSkillController;	// フレンドリーファイアスキルコントローラ

	protected FireSkillController			fireSkillController;		// 発動スキルコントローラ
	protected Logger						logger;					// 計算ロガー
	/// <summary>
	/// StopProc calls HideEffects when this holds entries, and HideEffects then replaces it with a
	/// new empty dictionary.
	/// </summary>
	protected Dictionary<ItemType, int>		capturedItemDict = new Dictionary<ItemType, int>();	// 取った未発動アイテムの辞書（Type-Value）

	// 特攻専用ダメージ演出
	protected GameObject 	damageEffect;
	protected GameObject	damageKillerEffect;		// キラーヒット用特攻演出
	protected GameObject	damageNormalEffect;		// 通常ヒット用特攻演出
	protected GarbezaParticleScaler damageScaler;
	protected GarbezaParticleScaler killerScaler;
	protected GarbezaParticleScaler normalScaler;

	protected GameObject 	word1Effect;			// what演出その１
	protected GameObject	word2Effect;			// what演出その２
	protected GameObject	word3Effect;			// what演出その３

	// ガイドエフェクト関連
	protected CharacterGuide	guide;				// ガイドコントローラ
	/// <summary>
	/// Zero turns the guide check in StopProc off; StopProc resets it to zero after hiding the ray,
	/// so later shots skip the check.
	/// </summary>
	protected int				guideEndTurn;		// “遊び方を知っている”のオフ条件ターン

	/// <summary>
	/// Gates the hit-stop wait in both friendly-fire handlers; when false, no delayed callback runs
	/// after a friendly-fire skill fires.
	/// </summary>
	protected bool			isAvailableFriendlyFireHitStop;			// フレンドリーファイヤー停止可否フラグ
	protected bool			isCessationAndHitstop = false;			// 弾き挙動とフレンドリーファイヤーの共存防止フラグ
	protected Vector3		cessationAndHitstopPosition;			// フレンドリーファイヤーの停止ポジション
	protected double		speed;
	protected AnimationPlayer animPlayer;							// アニメーションプレイヤー

	// スキル別パラメータ
	protected bool			switchAdvanceType	= false;	// アドバンスタイプを切り替えるスキルの発動
	protected AdvanceType	tempAdvanceType;				// スキル発動前のアドバンスタイプ保持

	protected bool			isSpecialSkill		= false;

	// ステータス操作用パラメータ
	protected int 			attackUp;						// アタックアップ（+で上昇、-で低下）
	/// <summary>
	/// Working attack value: InitVarbs copies myParameter.Attack, FireSpecialProc adds
	/// SpecialAttack and StopProc subtracts it after a special. Items can change it through the ref
	/// argument in UseItem. Example: Attack 100 and SpecialAttack 50 give 150 during the special
	/// and 100 after.
	/// </summary>
	protected int			attack;

	/// <summary>
	/// Set by PrepareSkill for the Lock skill; DoSpecialAttack then takes the branch that stops the
	/// character and stores the hit enemy instead of dealing damage and turning.
	/// </summary>
	protected bool			isLockSpecialSkill			= false;
	protected bool			isMountSpecialSkill			= false;
	protected bool			isFireInGravity				= false;

	/// <summary>
	/// Cleared by StopProc at the end of every shot, together with isFireInGravity.
	/// </summary>
	protected bool			isSwitchedDownForceGravity	= false;
	protected DownForceController	downForceController;

	// 特殊演出エフェクト関連
	protected SpecialSkillAuraController	auraController;			// 金属的な演出
	protected GameObject					evolveEffect;			// 神化エフェクト
	protected GameObject					gravityEffect;			// 引力エフェクト

	/// <summary>
	/// These three fields are overwritten by each special-damage event string (max, current, shake
	/// flag); the initial values matter only before the first event.
	/// </summary>
	protected int	currentSendCount= 0;	// 現在の攻撃回数
	protected int	maxSendCount	= 3;	// 最大攻撃回数
	protected bool	isShakeEffect	= false;// 第２撃の震えエフェクト

	/// <summary>
	/// Starts as a placeholder built in InitVarbs. DoSpecialAttack replaces it with the enemy hit
	/// by a lock special, and the special-damage coroutines read its model name as their target.
	/// </summary>
	protected EnemyBounceInfo		specialAttackTargetInfo;	// 特攻ターゲット情報

	// アニメーション関連
	private Animator animator1;				// アニメーター１
	private Animator animator2;				// アニメーター２
	private Animator animator3;				// アニメーター３
	/// <summary>
	/// Which word effect, 1 to 3, ShowDamageEffect showed last, or 0 before any. The next call
	/// stops that effect's hide coroutine and hides it before choosing again.
	/// </summary>
	protected int lastWordEffect;			// 最終Word演出アニメーション

	protected bool isFiredSpecial			= false;	// 特殊攻撃発射フラグ
	/// <summary>
	/// Cleared by FireSpecialProc and set by SendSpecialDamageProc the first time it sees the
	/// target dead with the shake flag. The attacking player therefore gets
	/// ChangeStateToSpecialMove once per special.
	/// </summary>
	private bool sendSpecialDamaFinishFlag	= false;	// 特攻死亡判定フラグ

#region いろんな初期化処理
	// 変数初期化
	protected void InitVarbs() {
		// Builds this character's helpers from myParameter, so SetCharacterParameter must run
		// first. The logger is created before bounce because the bounce controller receives it. A
		// second call adds a second copy of each component.
		logger = new Logger(gameObject.name);
		bounce = new PlayerBounceController(myParameter, logger);

		//	アニメーションコントローラー作成
		bonds = gameObject.AddComponent<BondsComboController>();
		bonds.Initialize(gameObject);

		// The model bean is looked up under this GameObject's name, so the object must be
		// registered under that name.
		animPlayer = new AnimationPlayer( UserModelManager.GetInstance().GetCharacterModelBean(gameObject.name) );

		characterCircle = gameObject.AddComponent<CharacterCircle>();
		characterCircle.Type = CharacterCircle.CircleType.Player;

		guide = gameObject.AddComponent<CharacterGuide>();

		// 落下スピードコントローラー
		downForceController = gameObject.AddComponent<DownForceController>();

		// オーラコントローラー
		AdvanceType aura = AdvanceType.Pierce;
		// Lock maps to Reflect, and every other skill type is cast to AdvanceType by its integer
		// value, so those members of the two enums must line up. Example: a skill type with value
		// 2 yields the advance type with value 2.
		if (myParameter.SkillType == SkillType.Lock) 			{ aura = AdvanceType.Reflect; }
		else { SkillType skill = myParameter.SkillType; aura = (AdvanceType)((int)skill); }
		auraController = gameObject.AddComponent<SpecialSkillAuraController>();
		// The attribute is passed one lower, so Attribute 1 becomes 0.
		auraController.SetPlayer(gameObject, aura, myParameter.Attribute-1);

		// こっそりフレンドリーファイヤスキルのコントローラー初期化しとく
		friendlyFireSkillController	 = gameObject.AddComponent<FriendlyFireSkillController>();
		// Every character gets both skill controllers, whatever its skill. FireSpecialProc later
		// delegates launching to fireSkillController, and LaunchFriendlyFireSkill finds this one
		// through GetComponent.
		friendlyFireSkillController.InitSkillController(myParameter);

		// こっそり発動スキルのコントローラー初期化しとく
		fireSkillController			 = gameObject.AddComponent<FireSkillController>();
		fireSkillController.InitSkillController(myParameter);

		// 神化エフェクトの取得関連
		if (myParameter.EvolveLevel > 1) {
			// Only EvolveLevel above 1 gets this effect. Its resource name is built from the
			// attribute, and it is parented at the character's origin so it moves with the
			// character.
			evolveEffect = Toolbox.ObjectManager.CreateObject("e000"+(2+myParameter.Attribute))as GameObject;
			evolveEffect.transform.parent 			= gameObject.transform;
			evolveEffect.transform.localPosition	= Vector3.zero;			
			evolveEffect.transform.localRotation	= Quaternion.identity;
		}

		attack = myParameter.Attack;

		// 特攻ターゲット情報のデフォルト値を２重発射防止フラグとして作成しておく
		EnemyBean dEnemyBean = new EnemyBean(string.Empty, Vector3d.zero);	// 本体には影響しないのでstringは空
		// A non-null default, so reads of specialAttackTargetInfo.EnemyBean before any lock
		// special do not hit a null reference.
		specialAttackTargetInfo = new EnemyBounceInfo(Vector3d.zero, Vector3d.zero, BounceTarget.Enemy, dEnemyBean);
	}

	/// <summary>
	/// Creates the hit and word effects once, all inactive, for ShowDamageEffect to reuse. Hit
	/// effects are parented to the battle screen so they stay where they spawn, while the word
	/// effects are parented to the character and follow it.
	/// </summary>
	protected void InitDamageEffect() {
		// 特攻ダメージ演出の作成
		damageNormalEffect = Toolbox.ObjectManager.CreateObject("e0300")as GameObject;
		normalScaler	   = damageNormalEffect.AddComponent<GarbezaParticleScaler>();
		damageNormalEffect.transform.parent = Container.ScreenBattle.transform;
		damageNormalEffect.SetActive(false);

		damageKillerEffect = Toolbox.ObjectManager.CreateObject("e0301")as GameObject;
		killerScaler	   = damageKillerEffect.AddComponent<GarbezaParticleScaler>();
		damageKillerEffect.transform.parent = Container.ScreenBattle.transform;
		damageKillerEffect.SetActive(false);
		
		// What演出の作成
		word1Effect = Toolbox.ObjectManager.CreateObject("e0350")as GameObject;
		word1Effect.transform.parent 	= gameObject.transform;
		word1Effect.transform.rotation 	= Quaternion.identity;
		word1Effect.SetActive(false);

		word2Effect = Toolbox.ObjectManager.CreateObject("e0351")as GameObject;
		word2Effect.transform.parent 	= gameObject.transform;
		word2Effect.transform.rotation 	= Quaternion.identity;
		word2Effect.SetActive(false);

		word3Effect = Toolbox.ObjectManager.CreateObject("e0352")as GameObject;
		word3Effect.transform.parent 	= gameObject.transform;
		word3Effect.transform.rotation 	= Quaternion.identity;
		word3Effect.SetActive(false);
	}

	protected void SetWordAnimation() {
		// Caches the Animator on a named child inside each word effect and adds one when it is
		// missing. It searches the word effects, so InitDamageEffect must run first;
		// ShowDamageEffect swaps the controller on these animators before each play.
		Transform t1	= GarbezaUIUtility.FindChildRecursively(word1Effect.transform, "KakimojiBase1_Bill");
		animator1		= t1.gameObject.GetComponent<Animator>();
		if (animator1 == null) {
			animator1	= t1.gameObject.AddComponent<Animator>();
		}

		Transform t2	= GarbezaUIUtility.FindChildRecursively(word2Effect.transform, "KakimojiBase1_bill");
		animator2		= t2.gameObject.GetComponent<Animator>();
		if (animator2 == null) {
			animator2	= t2.gameObject.AddComponent<Animator>();
		}

		Transform t3	= GarbezaUIUtility.FindChildRecursively(word3Effect.transform, "KakimojiBase3");
		animator3		= t3.gameObject.GetComponent<Animator>();
		if (animator3 == null) {
			animator3	= t3.gameObject.AddComponent<Animator>();
		}
	}

	private RuntimeAnimatorController GetAnimatorController(int no) {
		// Maps a colour number to one of four animator controllers. Both 1 and any value outside 2
		// to 4 give the first; ShowDamageEffect passes 1 to 4.
		switch (no) {
		case 1:
		default:
			return Container.DamageAnimationController1;
		case 2:
			return Container.DamageAnimationController2;
		case 3:
			return Container.DamageAnimationController3;
		case 4:
			return Container.DamageAnimationController4;
		}
	}
#endregion

#region ポジション制御
	// 指定オブジェクトにポジションを指定する
	public static void SetPosition(GameObject target, Vector3 position) {
		// Both instance overloads funnel here, so every position set through them passes through
		// the stage-range clamp before it is applied.
		position		 = StageRangeManager.ClampPosInStageRange(position);
		target.transform.position = position;
	}

	protected void SetPosition(Vector3 position) {
		SetPosition(gameObject, position);
	}

	protected void SetPosition(Vector3d position) {
		SetPosition(gameObject, position);
	}
#endregion 

#region 反射処理
	// 特殊攻撃による方向転換
	protected void DoSpecialTurn() {
		// Bounce step after a special hit. It faces the point past the last intersection along its
		// refraction and computes the next reflection from that heading. It then arms the
		// per-frame enemy, friend and item checks for the new leg at the current speed.
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Bound);

		transform.LookAt(bounceBean.Intersection + bounceBean.Refraction);
		// The enemy list leaves out enemies whose hit range still contains the character, so the
		// next reflection is not computed against an enemy the character is inside.
		bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());

		bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
		bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());
		bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());
		bounce.ClearEnemyHitDictionary();
	}

	// 待機中のキャラのポジションリストを返す
	protected List<GameObject> GetIdlePlayerList() {
		// Collects the bodies of player characters whose state is Idle, the candidates for
		// friendly-fire hits. The controller dictionary follows the connection mode: Photon is
		// checked first, then Bluetooth, else the local dictionary, so Photon wins if both report
		// multiplay.
		List<GameObject> players = new List<GameObject>();
		
		if (Toolbox.PhotonConnector.IsMultiplay) {
			Dictionary<string,NetworkMultiPlayerController> dict = UserDataManager.GetInstance().GetNtMultiControllerDictionary();
			foreach (KeyValuePair<string, NetworkMultiPlayerController> pair in dict) {
				NetworkMultiPlayerController item 	=  pair.Value;
				if (!gameObject.name.Equals(myParameter.Name) && item.GetMyState() == (int)StateType.Idle) {
					players.Add(UserModelManager.GetInstance().GetCharacterModelBean(pair.Key).Body);
				}
			}
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			Dictionary<string,MultiPlayerController> dict = UserDataManager.GetInstance().GetMultiControllerDictionary();
			foreach (KeyValuePair<string, MultiPlayerController> pair in dict) {
				MultiPlayerController item 	=  pair.Value;
				if (!gameObject.name.Equals(myParameter.Name) && item.GetMyState() == (int)StateType.Idle) {
					players.Add(UserModelManager.GetInstance().GetCharacterModelBean(pair.Key).Body);
				}
			}
		} else {
			Dictionary<string,PlayerController> dict = UserDataManager.GetInstance().GetControllerDictionary();
			foreach (KeyValuePair<string, PlayerController> pair in dict) {
				PlayerController item 	=  pair.Value;
				if (!gameObject.name.Equals(myParameter.Name) && item.GetMyState() == (int)StateType.Idle) {
					players.Add(UserModelManager.GetInstance().GetCharacterModelBean(pair.Key).Body);
				}
			}
		}

		return players;
	}

	// 近隣のエネミーのポジションリストを返す
	protected List<EnemyBean> GetEnemyBeanList() {
		return MonsterModelManager.GetInstance().GetEnemyBeanList();
	}

	// 点滅中のエネミーリストを返す（照射範囲情報に入ってた場合は除く）
	public List<EnemyBean> GetEnemyBeanListMod() {
		// Keeps each enemy whose square hit range, built around its position, does not contain the
		// character's current position. With no enemies the result is an empty list.
		List<EnemyBean> enemyBeanList	  = new List<EnemyBean>();		// リスト変数
		List<EnemyBean> allEnemyBeanList  = MonsterModelManager.GetInstance().GetEnemyBeanList();
		
		foreach (EnemyBean bean in allEnemyBeanList) {

			List<Vector3d> hitRange = HitRangeManager.GetInstance().MakeSquarePointList(bean.Position);
			if (!PhysicsCalculator.GetInstance().InHitRange(hitRange, new Vector3d(transform.position))) {
				enemyBeanList.Add(bean);
			}
		}
			
		return enemyBeanList;
	}
#endregion

#region ◆特殊攻撃関連処理
	// 特殊攻撃の事前処理
	protected void DoSpecialAttack() {

		// Bounce during a special. Lock skill: enter LockSpecial, stop, step 0.1 units back along
		// the heading and keep the hit enemy as the special target. Otherwise it recomputes the
		// path without damage when the enemy is already gone. If the enemy is still there, it
		// deals special damage, slows down and turns through DoSpecialTurn.
		if (isLockSpecialSkill) {
			myStatus.ChangeStatus(StateType.LockSpecial);
			auraController.HideAuraMod();
			SetPosition(new Vector3d(transform.position) - (new Vector3d(transform.forward))*0.1);	// 食いつきすぎな現象の防止
			animPlayer.CrossFade(AnimationNamePlayer.Special, 0.3f);
			speed = 0d;
			downForceController.SetSpeed(speed);
			// bounceBean is cast to EnemyBounceInfo, so this branch expects the bounce that led
			// here to be an enemy hit.
			specialAttackTargetInfo = (EnemyBounceInfo)bounceBean;

			// はっつけ状態を待機状態に切り替える（以降、敵モーション側でアニメーション）
			if (GameConst.EspecialSkillMotionName.Contains(myParameter.SkillMotion)) {
				EnemyModelBean enemyModel = MonsterModelManager.GetInstance().GetEnemyModelBean(specialAttackTargetInfo.EnemyBean.ModelName);
				enemyModel.Body.SendMessage("ChangeStateToMountWait");
			}
			return;

		} else {
			EnemyBounceInfo bounceInfo = (EnemyBounceInfo)bounceBean;
			// The enemy may have left the model dictionary since the reflection was computed. Then
			// no damage is sent, the state becomes SpecialMove, and a fresh path is computed from
			// the current heading.
			if (!MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(bounceInfo.EnemyBean.ModelName)) {
				myStatus.ChangeStatus(StateType.SpecialMove);
				bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());
				bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
				bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());
				bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());
				bounce.ClearEnemyHitDictionary();
				return;
			}

			SendDamage(speed, myParameter.Attack, bounceInfo.EnemyBean.ModelName, true);	// ダメージを与える

			// HitSpeedDown runs before DoSpecialTurn, so the checks armed for the next leg already
			// use the reduced speed.
			HitSpeedDown();
			DoSpecialTurn();	// 方向転換
		}
	}
#endregion

#region ◆通常の反射処理

	protected void DoTurn() {
		
		// Normal bounce. Enemy hits deal non-special damage, and stage hits play a sound and may
		// apply damage-wall damage. The character then turns and the next leg is computed and
		// checked as in DoSpecialTurn. A target other than Enemy or Stage goes straight to the
		// wall check and the turn.
		switch(bounceBean.BounceTarget) {
			case BounceTarget.Enemy:
				EnemyBounceInfo bounceInfo = (EnemyBounceInfo)bounceBean;
				if (!MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(bounceInfo.EnemyBean.ModelName)) {
					// The enemy is gone from the model dictionary: the state becomes Avoid, and
					// the path is recomputed from the current heading with no damage and no turn.
					myStatus.ChangeStatus(StateType.Avoid);
					bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());
					bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
					bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());
					bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());
					bounce.ClearEnemyHitDictionary();
					return;
				}

				SendDamage(speed, myParameter.Attack, bounceInfo.EnemyBean.ModelName);	// ダメージを与える

				break;
			
			case BounceTarget.Stage:
				// 効果音再生
				BattleAudioManager.Play(BattleAudioManager.BattleSE.Bound);
				
				break;
		}
		
		// 反射面にダメージ床があって尚且つ先ほど算出したターゲットの方向と一致してた場合はダメージを受ける
		if(bounceBean.BounceTarget == BounceTarget.Stage 
			&& DamageWallManager.GetInstance().GetDamageWallDamage(bounceBean.Direction) > 0)
			DamageWallDamage(DamageWallManager.GetInstance().GetDamageWallDamage(bounceBean.Direction));
		
		// ターゲット方向に視点を変え、次の反射まで移動
		transform.LookAt(bounceBean.Intersection + bounceBean.Refraction);
		// Unlike the special path, no speed is taken off here.
		bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());
		
		bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
		bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());
		bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());
		bounce.ClearEnemyHitDictionary();
	}
#endregion

#region 絆関連
	// 絆カードを使った場合の演出再生
	private void PlayBonds() {
		// Reached by SendMessage from SendFriendlyFireMod on the teammate that was hit. A playing
		// bonds animation is stopped first so the crossfade starts it over. The Bonds state lasts
		// one second before FinishBondsActionProc returns to Idle.
		if(animPlayer.IsPlaying(AnimationNamePlayer.Bonds)) { animPlayer.Stop(AnimationNamePlayer.Bonds);   }
		animPlayer.CrossFade(AnimationNamePlayer.Bonds, 0.3f);
		
		myStatus.ChangeStatus(StateType.Bonds);
		StartCoroutine( FinishBondsActionProc() );
	}

	// 絆カード演出を終了する処理
	private IEnumerator FinishBondsActionProc() {
		yield return new WaitForSeconds(1f);
		myStatus.ChangeStatus(StateType.Idle);
		animPlayer.CrossFade(AnimationNamePlayer.Idle, 0.5f);
	}
#endregion 

#region ダメージ処理
	// 玉砕演出中の確定ダメージ処理
	protected void TankaFailedDamage(int damage) {
		// Plays the damage sound and subtracts HP through a message to the HP manager, with no
		// status or animation change.
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Damage);
		HpManager.GetInstance().SendMessage("MinusHp", damage);
	}
#endregion

#region スキル別停止前処理
	// スキル別の処理を呼び出す
	private void PrepareSkill() {
		// Called from FireSpecialProc before the first reflection, so any advance-type switch here
		// shapes the whole special path. Refract, Pierce and Lock rebuild the bounce controller
		// because it is built from myParameter. The other skills aim lasers, register global
		// statuses or roll back enemy turns.
		switch(myParameter.SkillType) {

			// リフラクト / 飛ばない前提は外界から確約済
			case SkillType.Refract:
				// 攻撃属性の一時保持と切り替え
				tempAdvanceType					= myParameter.AdvanceType;
				myParameter.AdvanceType 		= AdvanceType.Reflect;
				bounce 						= new PlayerBounceController(myParameter, logger);
				switchAdvanceType 				= true;
				break;
			
			// 貫通
			case SkillType.Pierce:
				tempAdvanceType 				= myParameter.AdvanceType;
				myParameter.AdvanceType 		= AdvanceType.Pierce;
				bounce 						= new PlayerBounceController(myParameter, logger);
				switchAdvanceType 				= true;
				break;
				
			case SkillType.Lock:
				// Lock switches only a Pierce character to Reflect. Any other type is kept, and
				// switchAdvanceType stays false, so StopProc restores nothing.
				if (myParameter.AdvanceType == AdvanceType.Pierce) {
				tempAdvanceType 				= AdvanceType.Pierce;
				myParameter.AdvanceType 		= AdvanceType.Reflect;
				bounce 						= new PlayerBounceController(myParameter, logger);
				switchAdvanceType 				= true;
				}
				isLockSpecialSkill				= true;
				break;
			
			case SkillType.LaserSingle:
			case SkillType.LaserCross:
				fireSkillController.SetLaunchPositionAndRotation();
				break;

			case SkillType.AttackUp:
				// AttackUp, SpeedUp, AdditionalAttack and Shield each register a GlobalStatus with
				// SkillAttack as its amount and SkillDuration as its length; GetPlayerSpeed reads
				// the SpeedUp coefficient back.
				GlobalStatus attackUp = new GlobalStatus(GlobalStatusType.AttackUp, myParameter.SkillAttack, myParameter.SkillDuration);
				GlobalStatusManager.Instance.Add(attackUp);
				break;
			case SkillType.EnemyDelay:
				if (Toolbox.PhotonConnector.IsMultiplay) {
					NetworkMultiTurnManager.GetInstance().ReverseEnemysTurn(myParameter.SkillAttack);
				} else if (Toolbox.BlueToothConnector.IsMultiplay) {
					MultiTurnManager.GetInstance().ReverseEnemysTurn(myParameter.SkillAttack);
				} else {
					TurnManager.GetInstance().ReverseEnemysTurn(myParameter.SkillAttack);
				}
				// The reverse flag is raised only around ShowEnemyTurnText, so only that display
				// sees it set.
				ScreenBattle.Instance.SetEnemyTurnReverse(true);
				EnemyTurnTextManager.GetInstance().ShowEnemyTurnText();
				ScreenBattle.Instance.SetEnemyTurnReverse(false);
				break;
				
			case SkillType.SpeedUp:
				GlobalStatus speedUp = new GlobalStatus(GlobalStatusType.SpeedUp, myParameter.SkillAttack, myParameter.SkillDuration);
				GlobalStatusManager.Instance.Add(speedUp);
				break;
			case SkillType.AdditionalAttack:
				GlobalStatus additionalAttack = new GlobalStatus(GlobalStatusType.AdditionalAttack, myParameter.SkillAttack, myParameter.SkillDuration);
				GlobalStatusManager.Instance.Add(additionalAttack);
				break;

			case SkillType.Shield:
				GlobalStatus shield = new GlobalStatus(GlobalStatusType.Shield, myParameter.SkillAttack, myParameter.SkillDuration);
				GlobalStatusManager.Instance.Add(shield);
				break;

			default:
				// 処理なし
				break;
		}
	}

	// スピードアップを反映させたパラメータを返す
	private double GetPlayerSpeed() {
		// Scales base speed by the SpeedUp coefficient in thousandths. Example: coefficient 200
		// gives skillRate 0.2, so Speed 10 becomes 12.
		double COEFFICIENT = 0.001;

		double skillRate	= GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.SpeedUp) * COEFFICIENT;

		return myParameter.Speed * (1.0d+skillRate);
	}
#endregion

#region 発射処理
	// 技発射時の処理
	protected void FireSpecialProc() {
		// Starts a special shot, and the order matters. Attack first gets SpecialAttack, then
		// PrepareSkill may switch the advance type and rebuild bounce, and then the skill
		// launches. Only after that is the first reflection computed, so it uses the switched
		// controller.
		myStatus.ChangeStatus(StateType.SpecialMove);
		myParameter.Turn 		= -1;		// 最後発射時に-1するとターン数の辻褄が合わなくなるし削っとく

		// スペシャル発射用攻撃力のセット（ここから末端まで：ダメージ及び乗算）
		attack	   += myParameter.SpecialAttack;
		// Cleared for each special so SendSpecialDamageProc can report the kill once.
		sendSpecialDamaFinishFlag = false;

		logger.Log("目標の交点を算出開始");
		PrepareSkill();
		// スキル発動!
		fireSkillController.LaunchSkill();		// 処理をスキルコンポーネントに委譲
		bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());
		logger.Log("交点取得完了");
		logger.Log("   >> 交点:"+bounceBean.Intersection+" 反射:"+bounceBean.Refraction+" 衝突対象:"+bounceBean.BounceTarget);
		
		speed 		= GetPlayerSpeed();
		downForceController.SetSpeed(speed);
		logger.Log("キャラ速度を設定");
		logger.Log("   >> 速度:"+speed);
		
		bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);		// 中継点を元に敵弾き判定
		bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());	// 中継点を元にフレンドリーファイヤー判定
		bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());	// 中継点を元にアイテム判定
		// isFireInGravity also decides the falling model below, and StopProc clears it.
		isFireInGravity	= bounce.IsInGravityBarrier(new Vector3d(transform.position), GetEnemyBeanList());

		// 引力バリアフィールドに当たるかを演出のみ先行して再生しとく
		if (isFireInGravity) { ShowGravityEffect(); }

		// Outside a gravity barrier the falling model is always plain downforce. Inside one it is
		// gravity downforce unless the character has the anti-gravity ability. That ability is
		// looked up in AbilityIds when the list exists, else in the single AbilityId. FireProc,
		// FireProcMod and the gravity-effect methods repeat this choice.
		if(isFireInGravity && myParameter.AbilityIds != null) {
			bool	hasAGB	= false;
			foreach (int abid in myParameter.AbilityIds) {
				if (abid == (int)AbilityId.AntiGravityBarrier) {
					hasAGB	= true; 
					break;
				}
			}
			if (!hasAGB)	{	downForceController.StartGravityDownForce(downForceSpanFrame);	}
			else 			{   downForceController.StartDownForce(downForceSpanFrame);			}
		} else if (isFireInGravity) { 
			if (myParameter.AbilityId != (int)AbilityId.AntiGravityBarrier)
				downForceController.StartGravityDownForce(downForceSpanFrame);
			else 
				downForceController.StartDownForce(downForceSpanFrame);
		} else { 
			downForceController.StartDownForce(downForceSpanFrame);
		}
		BattleAudioManager.Play(BattleAudioManager.BattleSE.TensileOut);

		auraController.Init();
	}
	
	// 引力ゾーンにあたってた場合のみの特殊エフェクト表示処理（リソース非コントロールマップ用）
	protected void ShowGravityEffect() {
		// Shows the shared anti-gravity effect when the character has the anti-gravity ability,
		// else the gravity effect, attached at the character's origin. An effect already active is
		// left as it is, so no second hide timer starts. ShowGravityEffectProc repeats the ability
		// test to hide the same effect after 0.8 s.
		if (myParameter.AbilityIds != null) {
			bool hasAGB	= false;
			foreach (int abid in myParameter.AbilityIds) 
				if (abid == (int)AbilityId.AntiGravityBarrier) { hasAGB = true; break; }
			
			if (!hasAGB) {
				if (Container.GravityEffect.activeSelf) 
					return;
				Container.GravityEffect.transform.parent 		= gameObject.transform;
				Container.GravityEffect.transform.localPosition = Vector3.zero;
				Container.GravityEffect.transform.localRotation = Quaternion.identity;
				Container.GravityEffect.SetActive(true);
				StartCoroutine("ShowGravityEffectProc");
			} else {
				if (Container.AntiGravityEffect.activeSelf) 
					return;
				Container.AntiGravityEffect.transform.parent 		= gameObject.transform;
				Container.AntiGravityEffect.transform.localPosition = Vector3.zero;
				Container.AntiGravityEffect.transform.localRotation = Quaternion.identity;
				Container.AntiGravityEffect.SetActive(true);
				StartCoroutine("ShowGravityEffectProc");
			}

		} else if (myParameter.AbilityId == (int)AbilityId.AntiGravityBarrier) {
			if (Container.AntiGravityEffect.activeSelf) 
				return;
			
			Container.AntiGravityEffect.transform.parent 		= gameObject.transform;
			Container.AntiGravityEffect.transform.localPosition = Vector3.zero;
			Container.AntiGravityEffect.transform.localRotation = Quaternion.identity;
			Container.AntiGravityEffect.SetActive(true);
			StartCoroutine("ShowGravityEffectProc");
		} else {
			if (Container.GravityEffect.activeSelf)
				return;
			
			Container.GravityEffect.transform.parent		= gameObject.transform;
			Container.GravityEffect.transform.localPosition	= Vector3.zero;
			Container.GravityEffect.transform.localRotation	= Quaternion.identity;
			Container.GravityEffect.SetActive(true);
			StartCoroutine("ShowGravityEffectProc");
		}
	}
	
	private IEnumerator ShowGravityEffectProc() {
		yield return new WaitForSeconds(0.8f);
		
		if (myParameter.AbilityIds != null) {
			bool hasAGB	= false;
			foreach (int abid in myParameter.AbilityIds) 
				if (abid == (int)AbilityId.AntiGravityBarrier) {hasAGB = true; break;}
			
			if (!hasAGB)	Container.GravityEffect.SetActive(false);
			else 			Container.AntiGravityEffect.SetActive(false);
		} else if (myParameter.AbilityId == (int)AbilityId.AntiGravityBarrier) {
			Container.AntiGravityEffect.SetActive(false);
		} else {
			Container.GravityEffect.SetActive(false);
		}
	}
	
	// アンチワープバリアにあたってた場合のみの特殊エフェクト表示処理（リソース非コントロールマップ用）
	protected void ShowAntiWarpEffect() {
		// Same pattern for the anti-warp effect: ignored while it is showing, otherwise attached
		// here and hidden after 0.8 s.
		if (Container.AntiWarpEffect.activeSelf) return;
		
		Container.AntiWarpEffect.transform.parent		= gameObject.transform;
		Container.AntiWarpEffect.transform.localPosition= Vector3.zero;
		Container.AntiWarpEffect.transform.localRotation= Quaternion.identity;
		Container.AntiWarpEffect.SetActive(true);
		StartCoroutine("ShowAntiwarpEffectProc");
	}
	
	private IEnumerator ShowAntiwarpEffectProc() {
		yield return new WaitForSeconds(0.8f);
		Container.AntiWarpEffect.SetActive(false);
	}
#endregion

#region ダメージ演出系
	
	// ダメージ演出の表示（特攻かどうかを判定値として渡す）
	protected void ShowDamageEffect(bool isKiller) {
		
		// 30などの角度テキスト演出のポジション調整
		Vector3 pos = new Vector3(transform.position.x, 0.5f, transform.position.z);
		// pos is a world point at height 0.5 for the hit effect. lp ends up as a local offset for
		// the word effect, because it is rebuilt below from random values only.
		Vector3 lp  = new Vector3(transform.position.x, 1.0f, transform.position.z);
			
		float baseScale  = UnityEngine.Random.Range(0.5f, 1f);
		Vector3 basevec  = new Vector3( baseScale, baseScale, baseScale );
		
		float xrandom	 = UnityEngine.Random.Range(-0.3f, 0.3f);
		// The local word offset uses one random value for both x and z, and its height rises with
		// that value's size. Example: xrandom -0.2 gives (-0.2, 1.1, -0.2).
		lp = new Vector3(xrandom, lp.y+(Mathf.Abs(xrandom)/2), xrandom);
			
		float xrandom2	 = UnityEngine.Random.Range(-0.3f, 0.3f);
		// The hit point jitters the same way in world space. Example: xrandom2 0.3 moves it 0.3 on
		// x and z and lifts it to 0.65.
		pos = new Vector3(pos.x+xrandom2, pos.y+(Mathf.Abs(xrandom2)/2), pos.z+xrandom2);
		
		// スケール演出
		float speed = UnityEngine.Random.Range(0.4f, 1f);
		
		//　特殊エフェクトオブジェクトの確定
		word1Effect.transform.localScale = basevec;
		// All three word effects get the same random uniform scale between 0.5 and 1, whichever
		// one is shown.
		word2Effect.transform.localScale = basevec;
		word3Effect.transform.localScale = basevec;

		// Killer hits and normal hits use separate pooled effect objects, each with its own hide
		// timer, so a hit of the other kind within 0.5 s neither hides this one early nor leaves
		// the other showing.
		if (isKiller) {
			damageEffect = damageKillerEffect;
			damageScaler = killerScaler;
		} else {
			damageEffect = damageNormalEffect;
			damageScaler = normalScaler;
		}
		// The coroutine name matches the chosen object, so StopCoroutine below cancels only that
		// kind's timer.
		string hideProc = isKiller ? "HideKillerEffectProc" : "HideDamageEffectProc";
		damageEffect.transform.position	= pos;
		// The local speed, random between 0.4 and 1, hides the movement field inside this method
		// and only scales the particles.
		damageScaler.SetParticleScale(speed);	// パーティクルのスケールを設定
	
		// コルーチン再生
		if (!damageEffect.activeSelf) {
			// An effect already showing is switched off and on again and its 0.5 s timer
			// restarted, so a new hit replays the particles instead of being cut short.
			damageEffect.SetActive(true);
			StartCoroutine(hideProc);
		} else {
			StopCoroutine(hideProc);
			damageEffect.SetActive(false);
			damageEffect.SetActive(true);
			StartCoroutine(hideProc);
		}

		// アニメーションをストップしてからのダメージWord演出表示（演出種類はランダム）
		if (lastWordEffect > 0) {
			switch(lastWordEffect) {
				case 1: StopCoroutine("HideWord1EffectProc"); word1Effect.SetActive(false); break;
				case 2: StopCoroutine("HideWord2EffectProc"); word2Effect.SetActive(false); break;
				case 3: StopCoroutine("HideWord3EffectProc"); word3Effect.SetActive(false); break;
			}
		}

		// Integer Random.Range excludes its maximum, so r is 1 to 3 (which word) and c is 1 to 4
		// (which controller and clip). Example: c 2 picks the second controller and the clip named
		// m30_0002_000.
		int r	= UnityEngine.Random.Range(1, 4);	// ダメージWord
		int c	= UnityEngine.Random.Range(1, 5);	// 再生カラー

		lastWordEffect	= r;

		switch(r) {
			case 1:
				word1Effect.transform.localPosition 	= lp;
				word1Effect.transform.rotation 			= Quaternion.identity;
				if (!word1Effect.activeSelf) {
					word1Effect.SetActive(true);
					animator1.runtimeAnimatorController		= GetAnimatorController(c);
					animator1.Play("m30_000"+c+"_000");
					StartCoroutine("HideWord1EffectProc");
				}
				break;
			case 2:
				word2Effect.transform.localPosition 	= lp;
				word2Effect.transform.rotation 			= Quaternion.identity;
				if (!word2Effect.activeSelf) {
					word2Effect.SetActive(true);
					animator2.runtimeAnimatorController		= GetAnimatorController(c);
					animator2.Play("m30_000"+c+"_000");
					StartCoroutine("HideWord2EffectProc");
				}
				break;
			case 3:
				word3Effect.transform.localPosition = lp;
				word3Effect.transform.rotation = Quaternion.identity;
				if (!word3Effect.activeSelf) {
					word3Effect.SetActive(true);
					animator3.runtimeAnimatorController		= GetAnimatorController(c);
					animator3.Play("m30_000"+c+"_000");
					StartCoroutine("HideWord3EffectProc");
				}
				break;
		}
	}

	// ダメージ演出の非表示（特攻用以外）
	private IEnumerator HideDamageEffectProc() {
		// Hides after 0.5 s only if still active; ShowDamageEffect restarts this timer on every
		// normal hit.
		yield return new WaitForSeconds(0.5f);
		if (damageNormalEffect.activeSelf) {
			damageNormalEffect.SetActive(false);
		}
	}

	private IEnumerator HideKillerEffectProc() {
		yield return new WaitForSeconds(0.5f);
		if (damageKillerEffect.activeSelf) {
			damageKillerEffect.SetActive(false);
		}
	}
	
	private IEnumerator HideWord1EffectProc() {
		// Word effects stay for 1 s unless ShowDamageEffect replaces them sooner.
		yield return new WaitForSeconds(1.0f);
		if (word1Effect.activeSelf) {
			word1Effect.SetActive(false);
		}
	}
	
	private IEnumerator HideWord2EffectProc() {
		yield return new WaitForSeconds(1.0f);
		if (word2Effect.activeSelf) {
			word2Effect.SetActive(false);
		}
	}
	
	private IEnumerator HideWord3EffectProc() {
		yield return new WaitForSeconds(1.0f);
		if (word3Effect.activeSelf) {
			word3Effect.SetActive(false);
		}
	}
#endregion

#region フレームを指定して処理する汎用メソッド（判断不可でベースに入れる）
	// 指定フレームまで待機してから処理を実行する
	protected void StartWaitFrame(int frame, Action func) {
		// Enters HitStop, pauses the falling controller for the same frame count, and runs func
		// when the wait ends. func has to leave HitStop, as the friendly-fire callbacks do by
		// switching to nextState.
		myStatus.ChangeStatus(StateType.HitStop);
		StartCoroutine(WaitFrame(frame, func));
		downForceController.Suspend(frame);
	}
	
	private IEnumerator WaitFrame(int frame, Action func) {
		// Frames count 1/30 s each and are reduced by real frame time, so the wait lasts the same
		// time at any frame rate. Example: 10 frames is about 0.333 s. Zero or less runs func at
		// once, inside StartCoroutine.
		float timeToWait = (int)frame * 0.033333333f;
		while (timeToWait > 0) {
			timeToWait -= Time.deltaTime;
			yield return 0;
		}
		func();
	}
#endregion

#region 汎用化して不要になった削除系のメソッド
	// 弾いた際のスピードダウン
	protected void HitSpeedDown() {
		// Each special enemy hit costs a fixed amount of speed, more for piercing. Example: speed
		// 2.0 becomes 1.3 for Pierce, or 1.67 for any other type.
		if (myParameter.AdvanceType == AdvanceType.Pierce) speed = speed - 0.7f;
		else 											   speed = speed - 0.33f;
	}

	// 停止処理
	protected void StopProc() {
		logger.Log("停止処理を実行");
		// Ends a shot and returns to Idle. The current state must be read before that change: the
		// grab-like states skip the guide and combo resets, and the special states remove the
		// SpecialAttack bonus. Then motion stops, bounce caches clear, the advance type is
		// restored, falling stops and item effects hide.
		bool isFriendlyYokodori = false;
		if (myStatus.GetCurrentStatus() == (int)StateType.BondsWait
			|| myStatus.GetCurrentStatus() == (int)StateType.AffectedMove
			|| myStatus.GetCurrentStatus() == (int)StateType.Thrust
			|| myStatus.GetCurrentStatus() == (int)StateType.Fixation
			) { isFriendlyYokodori = true; }

		if (myStatus.GetCurrentStatus() == (int)StateType.SpecialMove
			|| myStatus.GetCurrentStatus() == (int)StateType.Mount
			|| myStatus.GetCurrentStatus() == (int)StateType.Special
			) { isFiredSpecial = true;  attack -= myParameter.SpecialAttack; }	// 二重掛け防止に仮の値をどかす

		myStatus.ChangeStatus(StateType.Idle);
		speed = 0d;
		downForceController.SetSpeed(speed);
		bounce.ClearTemporaryReflectionEnemyBean();
		bounce.ClearFriedFriendNameList();
		// Only piercing and thrusting characters clear the enemy-hit dictionary at stop.
		if (myParameter.AdvanceType==AdvanceType.Pierce || myParameter.AdvanceType==AdvanceType.Thrust) { bounce.ClearEnemyHitDictionary(); }
		RangeOut();

		if (switchAdvanceType) {
			myParameter.AdvanceType		= tempAdvanceType;
			bounce 						= new PlayerBounceController(myParameter, logger);
			switchAdvanceType 			= false;
		}

		// 落下速度コントローラのストップ処理
		downForceController.StopDownForce();
		isFireInGravity				= false;
		isSwitchedDownForceGravity	= false;

		// キャプチャ系アイテムのエフェクト非表示
		if(capturedItemDict.Count > 0) { HideEffects(); }

		// 引力ガイド表示のため本ターンを取得
		int currentTurn		  = Toolbox.PhotonConnector.IsMultiplay ? NetworkMultiTurnManager.GetInstance().GetCurrentTurn() :
								Toolbox.BlueToothConnector.IsMultiplay ? MultiTurnManager.GetInstance().GetCurrentTurn() :
								TurnManager.GetInstance().GetCurrentTurn();
		
		// 遊び方知ってるの場合のオフ条件描画処理
		if (!isFriendlyYokodori && guideEndTurn > 0 && currentTurn + UserModelManager.GetInstance().GetPlayerModelList().Count + 1 >= guideEndTurn) {		// 味方が撃つ度に敵の数と同じだけ進むので+1
			// Example: current turn 5 with 4 player models gives 5+4+1 = 10, so a guideEndTurn of
			// 10 hides the ray now; guideEndTurn 0 skips the check.
			guide.SetRayActive(false);	// 自分が撃ったターン＋味方が撃った数+本ターンの撃発分で消す
			guideEndTurn = 0;		// 他の味方が触っても消えないように
		}

		// ぼんどコンボ（※１週以上かからないのでLapInitはしてません）
		if (!isFriendlyYokodori) { bonds.ResetCombo(); }
	}

	// キャプチャ系アイテムのエフェクト非表示
	protected void HideEffects() {
		// Hides the effect for each captured item type. AttackUp has its own hide; SpeedUp and
		// every other type share the SpeedUp hide.
		foreach(KeyValuePair<ItemType, int> itemKeyValue in capturedItemDict)
		{
			switch(itemKeyValue.Key)
			{
				case ItemType.SpeedUp:
				default:
					ItemManager.GetInstance().HideSpeedUpEffect();
					break;
				case ItemType.AttackUp:
					ItemManager.GetInstance().HideAttackUpEffect();
					break;
			}
		}
		capturedItemDict = new Dictionary<ItemType, int>();
	}
#endregion

#region ◆アイテム適用処理
	/// <summary>
	/// アイテムを使用します。
	/// </summary>
	/// <param name="dict">“アイテム判定された”アイテムの辞書（オブジェクト名-オブジェクト）</param>
	protected void UseItem(Dictionary<string, GameObject> dict) {

		// 辞書の先頭のアイテムを使用する
		GameObject found = null;
		// Uses only the first entry the enumeration yields, and an empty dictionary does nothing.
		// speed and attack go by ref, so the item manager changes this shot's values directly.
		foreach (KeyValuePair<string, GameObject> pair in dict) { found = pair.Value; break; }
		if (found != null) {
			ItemManager.GetInstance().UseItem(found, ref speed, downForceController, ref attack, gameObject);
		}
	}
#endregion

#region ガイドコントローラ関係
	// ガイドコントローラにガイドターン値を渡す
	private void SetGuideTurn(int turn) {
		// Stores the turn read by StopProc's guide check; 0 disables that check.
		guideEndTurn		= turn;
	}
#endregion

#region ◆範囲外に出た場合の処理
	// 盾使用時の即時停止時
	private void AvoidShield() {
		// Stop caused by a shield: only pulls the character back inside the stage with the
		// stage-switch variant, leaving the state unchanged, unlike RangeOutForSwitchMap.
		RangeOutSwitchStage();
	}
	
	// 範囲外にはみだした場合のシヌ処理（誤差対応は外部参照メソッド自体に実装）
	protected void RangeOut() {
		// A zero result is treated as no correction needed; any other result moves the character
		// to the returned position.
		Vector3d outRangePosition = bounce.GetOutRangePosition(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanList());
		if(!outRangePosition.Equals(Vector3d.zero)) { transform.position = outRangePosition; }
	}

	// 範囲外にはみ出した場合はみだした場合のシヌ処理（デストリクションステージ切り替え時）
	private void RangeOutSwitchStage() {
		Vector3d outRangePosition = bounce.GetOutRangePositionForSwitchStage(new Vector3d(transform.position), GetEnemyBeanList());
		if(!outRangePosition.Equals(Vector3d.zero)) { transform.position = outRangePosition; }
	}
	
	private void RangeOutForSwitchMap() {
		RangeOutSwitchStage();
		myStatus.ChangeStatus(StateType.Idle);
	}
#endregion

	// 落下スピード計算を引力に切り替える
	protected void SwitchDownForceGravity() {
		// Stops the running falling model before starting gravity falling with the same frame
		// span.
		downForceController.StopDownForce();
		downForceController.StartGravityDownForce(downForceSpanFrame);
	}

#region アイテム使用（弾く前処理Dict）
	// アイテム使用時のwaitProc（ここでしか使わなそうだからとりあえずベースに入れといた）
	protected IEnumerator WaitItemUse(float wait) {
		// Waits the given seconds, then restores the state saved in tempItemUseState.
		yield return new WaitForSeconds(wait);
		myStatus.ChangeStatus(tempItemUseState);
	}
#endregion

#region フレンドリーファイヤー処理まわり
	
	// フレンドリーファイヤー完全ブロック処理（完全ブロック処理用ファンクション）
	protected void FriendFireHitStop(Dictionary<string, PlayerBounceController.FriendFireBean> playerDict, int nextState) {
		// Blocking friendly fire: among the teammates in playerDict, only the one whose hit
		// position is nearest receives the hit with the current heading, and the character snaps
		// there. ppList and beanList are filled in the same order, so nearestIndex addresses both.
		// The switch to nextState happens only in the delayed callback.
		List<Vector3d> ppList = new List<Vector3d>();							// キャラのポジションリスト
		List<PlayerBounceController.FriendFirePositionBean> beanList = new List<PlayerBounceController.FriendFirePositionBean>();	// キャラの名前とポジションリスト

		// キャラのポジションと、名前とポジションのセットのリストを作成
		foreach(KeyValuePair<string, PlayerBounceController.FriendFireBean> pair in playerDict) {
			PlayerBounceController.FriendFirePositionBean bean = new PlayerBounceController.FriendFirePositionBean(pair.Key, pair.Value.HitPosition);
			ppList.Add(new Vector3d(pair.Value.HitPosition));
			beanList.Add(bean);
		}

		// ポジションリストの中からもっとも近いインデックスを取得する
		bool executedFriendlyFireSkill	= false;
		int nearestIndex 	= 0;
		// nearestIndex starts at 0 and is read even when no nearer entry is found, so playerDict
		// must hold at least one entry.
		PhysicsCalculator.GetInstance().GetShortestIntersection(new Vector3d(transform.position), ppList, ref nearestIndex );

		// ヒット時点のポジションにもっとも近い位置のキャラをフレンドとする
		SendFriendlyFireMod(playerDict[beanList[nearestIndex].Name].Friend, new Vector3d(transform.forward), out executedFriendlyFireSkill);
		
		SetPosition(ppList[nearestIndex]);			// フレンドにもっとも近いポジションに座標移動（タイミングは感性）
		
		// ぼんど演出とフレンド挙動を非同期で行う必要があるので、代替系の特殊演出挙動中は待機中に処理を追加
		if (executedFriendlyFireSkill && isAvailableFriendlyFireHitStop) {
			StartWaitFrame(friendlyFireWaitFrame, delegate{ bounce.AddFiredFriendNameList(beanList[nearestIndex].Name); myStatus.ChangeStatus(nextState); } );
		}
	}
	
	protected void FriendFireMod(Dictionary<string, PlayerBounceController.FriendFireBean> playerDict, int nextState) {
		// Non-blocking variant. Each teammate hit gets SendFriendlyFireMod with a zero heading and
		// is recorded as fired, and the state switches to nextState at once. The nearest teammate
		// then gets a second call with the real heading. A skill fired in either round starts the
		// hit-stop wait.
		List<Vector3d> ppList = new List<Vector3d>();							// キャラのポジションリスト
		List<PlayerBounceController.FriendFirePositionBean> beanList = new List<PlayerBounceController.FriendFirePositionBean>();	// キャラの名前とポジションリスト
		bool executedFriendlyFireSkill	= false;
		bool result	= false;
		
		foreach(KeyValuePair<string, PlayerBounceController.FriendFireBean> pair in playerDict) {
			PlayerBounceController.FriendFirePositionBean bean = new PlayerBounceController.FriendFirePositionBean(pair.Key, pair.Value.HitPosition);
			ppList.Add(new Vector3d(pair.Value.HitPosition));
			beanList.Add(bean);
			
			SendFriendlyFireMod(pair.Value.Friend, Vector3d.zero, out result);	// 全員と接触した時点ですでに横取りスキル持ちなら発動禁止
			executedFriendlyFireSkill |= result;
			bounce.AddFiredFriendNameList(pair.Key);
		}
		
		myStatus.ChangeStatus(nextState); 		// 弾き開始
		
		// ポジションリストの中からもっとも近いインデックスを取得する
		int nearestIndex 	= 0;
		PhysicsCalculator.GetInstance().GetShortestIntersection(new Vector3d(transform.position), ppList, ref nearestIndex );
		
		// ヒット時点のポジションにもっとも近い位置のキャラをフレンドとする
		SendFriendlyFireMod(playerDict[beanList[nearestIndex].Name].Friend, new Vector3d(transform.forward), out result);
		executedFriendlyFireSkill |= result;

		SetPosition(ppList[nearestIndex]);			// フレンドにもっとも近いポジションに座標移動（タイミングは感性）
		
		// ぼんど演出とフレンド挙動を非同期で行う必要があるので、代替系の特殊演出挙動中は待機中に処理を追加
		if (executedFriendlyFireSkill && isAvailableFriendlyFireHitStop) {
			StartWaitFrame(friendlyFireWaitFrame, delegate{ bounce.AddFiredFriendNameList(beanList[nearestIndex].Name); myStatus.ChangeStatus(nextState); } );
		}
	}
	
	// フレンドリーファイヤー処理メソッド（共通処理）
	protected void SendFriendlyFireMod(GameObject friend, Vector3d forward, out bool executedFriendlyFireSkill) {
		// The teammate's skill result picks the path. 1 means its friendly-fire skill fired. 0
		// means the normal bond combo: effect and text when AddCombo returns true, plus the
		// teammate's PlayBonds unless a friend-move special is running. -1 skips both.
		int result = ExecuteFriendlyFireSkill(friend);
		executedFriendlyFireSkill = result == 1 ? true : false;
		
		// フレンドが情熱スキルを使っていなかった場合は通常通りの挙動を行う
		if (result == 0) {
			if (bonds.AddCombo(friend.name)) {
				bonds.ShowBondsEffect();		// ぼんど表示設定
				bonds.ShowBondsComboText();
			}
			if (!IsUsedFriendMoveSkill())	friend.SendMessage("PlayBonds");	// 演出スタート
		}

		// 友達移動スキル使用中は当たったフレンドをランダムな向きで発射させる
		if (IsUsedFriendMoveSkill()) {
			// During a friend-move special, the teammate is turned to a random yaw snapped down to
			// a multiple of 15 degrees and fired at once. Example: Random.Range gives 127.4, which
			// casts to 127, and 127/15*15 = 120.
			friend.transform.eulerAngles = new Vector3(0, (int)UnityEngine.Random.Range(0, 360) / 15 * 15, 0);
			Debug.Log("[PlayerControllerBase]SendFriendlyFireMod name=" + friend.name + " rotate=" + friend.transform.eulerAngles.ToString());
			friend.GetComponent<PlayerControllerBase>().FireProc();
		}
	}

	// フレンドが友達移動を使って撃ってるかどうかのチェック
	private bool IsUsedFriendMoveSkill() {
		// True only for a FriendMove skill while this character is in SpecialMove.
		return myStatus.GetCurrentStatus().Equals((int)StateType.SpecialMove) && myParameter.SkillType.Equals(SkillType.FriendMove);
	}

	/// <summary>
	/// フレンドリーファイヤースキルを実行する
	/// </summary>
	/// <returns>-1=使用データなし/0=スキル取ってるけど条件不一致/1=スキル発動</returns>
	protected int ExecuteFriendlyFireSkill(GameObject friend) {
		int result = 0;
		// Reads the teammate's own friendly-fire skill result, so the teammate must carry a
		// PlayerControllerBase.
		result = friend.GetComponent<PlayerControllerBase>().LaunchFriendlyFireSkill();
		return result;
	}

	/// <summary>
	/// フレンドリーファイヤーを実行する
	/// </summary>
	/// <returns>-1=使用データなし/0=スキル取ってるけど条件不一致/1=スキル発動</returns>
	public int LaunchFriendlyFireSkill() {
		int result = 0;
		// Returns 0 when this object has no FriendlyFireSkillController, else whatever that
		// controller's LaunchSkill reports.
		if (GetComponent<FriendlyFireSkillController>() != null) {
			result	= GetComponent<FriendlyFireSkillController>().LaunchSkill();
		}
		return result;
	}

#endregion
#region 総ダメージ送信関係（下にボス用の特殊攻撃処理が入ってます）
	
	// 通常のダメージ送信
	protected void SendDamage(double speed, int attack, string modelName, bool isSpecial = false) {
		// Damage comes from DamageManager using this character's parameters and the enemy's
		// monster data, then the bond combo scales it. An enemy no longer in the model dictionary
		// gets nothing.
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(modelName) ) {
			EnemyModelBean enemy = MonsterModelManager.GetInstance().GetEnemyModelBean(modelName);
			float damage	= DamageManager.GetInstance().CalcPlayerDamage(myParameter, enemy.MonsterData, isSpecial);
			float comboDmg	= bonds.GetComboAttackPower(damage);
			
			enemy.Body.SendMessage("Damage", comboDmg);
		}
	}
	
	protected void SendDamageWithoutEffect(double speed, int attack, string modelName, BattleAudioManager.BattleSE se) {
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(modelName) ) {
			EnemyModelBean enemy = MonsterModelManager.GetInstance().GetEnemyModelBean(modelName);
			// Both this and the mount variant always compute special damage and truncate it to int
			// for the bean. Example: a combo damage of 123.9 is sent as 123.
			float damage	= DamageManager.GetInstance().CalcPlayerDamage(myParameter, enemy.MonsterData, true);
			float comboDmg	= bonds.GetComboAttackPower(damage);
			SendDamageBean bean = new SendDamageBean((int)comboDmg, 0, se);
			enemy.Body.SendMessage("DamageWithoutEffect", bean);
		}
	}
	
	protected void SendMountDamage(double speed, int attack, string modelName, BattleAudioManager.BattleSE se ) {
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(modelName) ) {
			EnemyModelBean enemy = MonsterModelManager.GetInstance().GetEnemyModelBean(modelName);
			float damage	= DamageManager.GetInstance().CalcPlayerDamage(myParameter, enemy.MonsterData, true);
			float comboDmg	= bonds.GetComboAttackPower(damage);
			SendDamageBean bean = new SendDamageBean((int)comboDmg, 0, se);
			enemy.Body.SendMessage("MountDamage", bean);
		}
	}
	
	// スラストダメージを送る
	protected void SendThrustDamage(double speed, int attack, Vector3d forward, string modelName) {
		
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(modelName) ) {

			// Thrust damage is the attack argument as given, with no DamageManager or combo
			// scaling, and it travels with a reflection direction derived from the heading.
			int damage					= attack;
			Vector3d reflection 		= PhysicsCalculator.GetInstance().GetFriendlyFireReflection(forward);
			
			// ダメージ反射方向を送信する
			MonsterControllerBase.ThrustDamageBean thrustDamageBean
				= new MonsterControllerBase.ThrustDamageBean(damage, reflection);

			MonsterModelManager.GetInstance().GetEnemyModelBean(modelName).Body.SendMessage("ThrustDamage", thrustDamageBean);
		}
	}
#endregion

#region 各種メッセージハンドラみたいな感じ
	private void ReadyForPull() {
		// The Tensile sound starts only on entering ReadytoShot, so repeated pull messages do not
		// restart it; ReadyForAttack and FireProc stop it.
		if (myStatus.GetCurrentStatus() != (int)StateType.ReadytoShot) {
			BattleAudioManager.Play(BattleAudioManager.BattleSE.Tensile);
			myStatus.ChangeStatus(StateType.ReadytoShot);
		}
	}

	private void ReadyForAttack() {
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);
		myStatus.ChangeStatus(StateType.Shot);
		ShowCircle();
	}

	// 発射処理（接触時の“弾みスタート”）
	public void FireProc() {
		// Normal shot start. It sets Avoid, computes the first reflection from the current heading
		// and takes speed from GetPlayerSpeed. It then arms the per-frame hit checks and picks the
		// falling model. It is public because SendFriendlyFireMod fires a teammate's controller
		// directly.
		HideActiveCircle();

		myStatus.ChangeStatus(StateType.Avoid);
		logger.Log("目標の交点を算出開始");
		bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetEnemyBeanListMod());
		logger.Log("交点取得完了");
		logger.Log("   >> 交点:"+bounceBean.Intersection+" 反射:"+bounceBean.Refraction+" 衝突対象:"+bounceBean.BounceTarget);
		logger.Log("   >> 発射方向:("+transform.eulerAngles.x+" ,0, "+transform.eulerAngles.z+")");
		
		speed 		= GetPlayerSpeed();
		downForceController.SetSpeed(speed);
		logger.Log("キャラ速度を設定");
		logger.Log("   >> 速度:"+speed);
		
		bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);		// 中継点を元に敵弾き判定
		bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());	// 中継点を元にフレンドリーファイヤー判定
		bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());	// 中継点を元にアイテム判定
		isFireInGravity		= bounce.IsInGravityBarrier(new Vector3d(transform.position), GetEnemyBeanList());

		// 引力バリアフィールドに当たるかを演出のみ先行して再生しとく
		if (isFireInGravity) { ShowGravityEffect(); }

		if(isFireInGravity && myParameter.AbilityIds != null) {
			bool	hasAGB	= false;
			foreach (int abid in myParameter.AbilityIds) {
				if (abid == (int)AbilityId.AntiGravityBarrier) {
					hasAGB	= true; 
					break;
				}
			}
			if (!hasAGB)	{	downForceController.StartGravityDownForce(downForceSpanFrame);	}
			else 			{   downForceController.StartDownForce(downForceSpanFrame);			}
		} else if (isFireInGravity) { 
			if (myParameter.AbilityId != (int)AbilityId.AntiGravityBarrier)
				downForceController.StartGravityDownForce(downForceSpanFrame);
			else 
				downForceController.StartDownForce(downForceSpanFrame);
		} else { 
			downForceController.StartDownForce(downForceSpanFrame);
		}
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.TensileOut);

		// The voice clip name pads VoiceType to two digits, so VoiceType 3 gives BattleCh03_V_01;
		// 0 or less plays no voice.
		if(myParameter.VoiceType >0) Toolbox.AudioManager.PlayVoice("BattleCh"+string.Format("{0:d2}", myParameter.VoiceType)+"_V_01", false);
	}
	
	// 発射処理（モード別に引数にbeanを入れる）
	protected void FireProcMod(BounceBean bean) {
		// Same as FireProc except that the caller supplies the first reflection instead of it
		// being computed here.
		HideActiveCircle();

		myStatus.ChangeStatus(StateType.Avoid);
		logger.Log("目標の交点を算出開始");
		bounceBean = bean;
		logger.Log("交点取得完了");
		logger.Log("   >> 交点:"+bounceBean.Intersection+" 反射:"+bounceBean.Refraction+" 衝突対象:"+bounceBean.BounceTarget);
		logger.Log("   >> 発射方向:("+transform.eulerAngles.x+" ,0, "+transform.eulerAngles.z+")");
		
		speed 		= GetPlayerSpeed();
		downForceController.SetSpeed(speed);
		logger.Log("キャラ速度を設定");
		logger.Log("   >> 速度:"+speed);
		
		bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);		// 中継点を元に敵弾き判定
		bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdlePlayerList());	// 中継点を元にフレンドリーファイヤー判定
		bounce.DivideFrameHitItemCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, ItemManager.GetInstance().GetCurrentItemList());	// 中継点を元にアイテム判定
		isFireInGravity		= bounce.IsInGravityBarrier(new Vector3d(transform.position), GetEnemyBeanList());

		// 引力バリアフィールドに当たるかを演出のみ先行して再生しとく
		if (isFireInGravity) { ShowGravityEffect(); }

		if(isFireInGravity && myParameter.AbilityIds != null) {
			bool	hasAGB	= false;
			foreach (int abid in myParameter.AbilityIds) {
				if (abid == (int)AbilityId.AntiGravityBarrier) {
					hasAGB	= true; 
					break;
				}
			}
			if (!hasAGB)	{	downForceController.StartGravityDownForce(downForceSpanFrame);	}
			else 			{   downForceController.StartDownForce(downForceSpanFrame);			}
		} else if (isFireInGravity) { 
			if (myParameter.AbilityId != (int)AbilityId.AntiGravityBarrier)
				downForceController.StartGravityDownForce(downForceSpanFrame);
			else 
				downForceController.StartDownForce(downForceSpanFrame);
		} else { 
			downForceController.StartDownForce(downForceSpanFrame);
		}
		BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.TensileOut);
	
		if(myParameter.VoiceType >0) Toolbox.AudioManager.PlayVoice("BattleCh"+string.Format("{0:d2}", myParameter.VoiceType)+"_V_01", false);
	}
	
	// フレンドリーファイア時の処理（引数フレンドリーファイヤーbean型）
	private void FriendlyFire(FriendFireBean bean) {
		// Only an Idle character reacts. It enters Affected, faces the incoming heading, computes
		// its reflection from the full enemy list and takes the speed carried in the bean.
		if (myStatus.GetCurrentStatus() != (int)StateType.Idle) return;
		myStatus.ChangeStatus(StateType.Affected);
		
		transform.LookAt(new Vector3d(transform.position) + bean.Forward);
		bounceBean = bounce.GetReflection(new Vector3d(transform.position), bean.Forward, GetEnemyBeanList());
		speed 	= bean.Speed;
		downForceController.SetSpeed(speed);
	}
	
	private void ResetBondsComobo() {
		bonds.ResetCombo();
	}
	
	// 反射面によるダメージ処理（ターゲットの方向はメソッド内で精査してるので引数に入れるのは値のみとしてる）
	private void DamageWallDamage(int damage) {
		
		// 反射ダメージをブロックする属性持ってないかのチェック
		if (myParameter.AbilityId == (int)AbilityId.DamageBarrier) return;		// 単発属性の場合の判定
		// DamageBarrier in either ability field blocks the whole hit: no flag, sound, effect or HP
		// loss.
		if (myParameter.AbilityIds != null) {	// 重複属性の場合の判定
			foreach (int abid in myParameter.AbilityIds) {
				if (abid == (int)AbilityId.DamageBarrier) { return;}
			}
		}

		DamageWallManager.GetInstance().SetHitDamageWallFlag(true);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.DamageWallHit);
		// An effect still showing from an earlier hit is turned off and its timer stopped, so the
		// new hit gets a full 1.5 s.
		if (Container.DamageWallEffect.activeSelf) {
			Container.DamageWallEffect.SetActive(false);
			StopCoroutine("HideDamageWallEffectProc");
		}
		Container.DamageWallEffect.transform.parent 			= gameObject.transform;
		Container.DamageWallEffect.transform.localPosition 		= Vector3.zero;
		Container.DamageWallEffect.transform.localRotation 		= Quaternion.identity;
		Container.DamageWallEffect.SetActive(true);
		StartCoroutine("HideDamageWallEffectProc");
		
		HpManager.GetInstance().SendMessage("MinusHp", damage);
		return;
	}

	private IEnumerator HideDamageWallEffectProc() {
		yield return new WaitForSeconds(1.5f);
		if (Container.DamageWallEffect.activeSelf) {
			Container.DamageWallEffect.SetActive(false);
		}
	}
	
	// 自分が対象に含まれてた場合の判定
	private bool IsKillerEffect(int killerTarget) {
		// Values below 1 mean no killer target. Example: KillerTarget 2 shows the killer effect
		// only for a character whose Attach is 2.
		if (killerTarget < 1) return false;
		return myParameter.Attach == killerTarget;
	}
	
	// ダメージ送信
	private void Damage(SendDamageBean bean) {
		// Incoming enemy damage. It enters Damage, restarts the damage animation and shows the hit
		// effect, using the killer variant when IsKillerEffect matches. It then subtracts HP
		// through the HP manager.
		myStatus.ChangeStatus(StateType.Damage);

		// ダメージアニメーション
		if(animPlayer.IsPlaying(AnimationNamePlayer.Damage)) { animPlayer.Stop(AnimationNamePlayer.Damage);   }
		animPlayer.CrossFade(AnimationNamePlayer.Damage, 0.1f);

		ShowDamageEffect(IsKillerEffect(bean.KillerTarget));
		BattleAudioManager.Play(BattleAudioManager.BattleSE.Damage);

		// ダメージ表記
		HpManager.GetInstance().SendMessage("MinusHp", bean.Damage);
	}
	
#endregion

	// キャラクターデータのセッター
	public void SetCharacterParameter(BasicCharacterData charaData) {
		// Must be called before InitVarbs, which builds every controller from this data.
		myParameter			 	= charaData;
	}

	// 選択状態にしてキャラサークルを表示
	protected void ShowCircle() {
		characterCircle.ShowCircle();
	}
	
	// 選択状態を解除してアクティブキャラサークルを非表示
	protected void HideActiveCircle() {
		characterCircle.HideCircle();
	}
	
	// 全キャラサークルを非表示にする
	protected void HideAllCircle() {
		characterCircle.HideAllCircle();
	}

	// スピードのゲター
	public double GetMySpeed() {
		return this.speed;
	}

#region デストリクションズバリアなどのスキャンで使用するパブリックメソッド
	/// <summary>
	/// Read by other players' controllers, for example by GetIdlePlayerList, which compares it with
	/// Idle.
	/// </summary>
	public int GetMyState() {
		return myStatus.GetCurrentStatus();
	}

	public SpecialSkillAuraController GetAuraController() {
		return auraController;
	}
#endregion

#region メッセージハンドラ（プレイヤーコントローラのシネマティックエフェクト系メソッド）
	/// <summary>
	/// State-only handlers reached by SendMessage; SendSpecialDamageProc sends
	/// ChangeStateToSpecialMove to the attacking player.
	/// </summary>
	private void ChangeStateToSpecialMove() {
		myStatus.ChangeStatus(StateType.SpecialMove);
	}
	
	private void ChangeStateToWin() {
		animPlayer.CrossFade(AnimationNamePlayer.Win, 0.3f);
		myStatus.ChangeStatus(StateType.Win);
	}
	
	private void ChangeStateToLose() {
		myStatus.ChangeStatus(StateType.Lose);
	}
	
	private void ChangeStateToHitBackReady() {
		myStatus.ChangeStatus(StateType.HitBackReady);
	}
	
	private void ChangeStateToIdle() {
		myStatus.ChangeStatus(StateType.Shot);
	}
	
	private void ChangeStateToWaitTurn() {
		myStatus.ChangeStatus(StateType.Idle);
	}
	
	private void ReadyForRun() {
		HideAllCircle();
		myStatus.ChangeStatus(StateType.ReadytoME);
	}
	
	private void SetIdleState() {
		myStatus.ChangeStatus(StateType.Idle);
	}
	
	private void StartMenchi() {
		myStatus.ChangeStatus(StateType.Hit);
	}
#endregion

#region ボス戦時に特殊で呼び出す特攻攻撃与ダメトラ
	// エネミーが生きてるかどうかの判定
	private bool IsEnemyAlive(string nm) {
		// Alive means present in the controller dictionary for the current connection mode and in
		// none of the Damage, Dying or StandbyDestroyed states. An unknown name counts as not
		// alive.
		if (Toolbox.PhotonConnector.IsMultiplay) {
			Dictionary<string,NetworkMultiMonsterController> dict = MonsterDataManager.GetInstance().GetNtMultiControllerDictionary();
			if (dict.ContainsKey(nm)) {
				int state = dict[nm].GetMyState();
				if (state != (int)MonsterStateType.Damage && state != (int)MonsterStateType.Dying && state != (int)MonsterStateType.StandbyDestroyed)
					return true;
			}
			return false;
		} else if (Toolbox.BlueToothConnector.IsMultiplay) {
			Dictionary<string,MultiMonsterController> dict = MonsterDataManager.GetInstance().GetMultiControllerDictionary();
			if (dict.ContainsKey(nm)) {
				int state = dict[nm].GetMyState();
				if (state != (int)MonsterStateType.Damage && state != (int)MonsterStateType.Dying && state != (int)MonsterStateType.StandbyDestroyed)
					return true;
			}
			return false;
		} else {
			Dictionary<string,MonsterController> dict = MonsterDataManager.GetInstance().GetControllerDictionary();
			if (dict.ContainsKey(nm)) {
				int state = dict[nm].GetMyState();
				if (state != (int)MonsterStateType.Damage && state != (int)MonsterStateType.Dying && state != (int)MonsterStateType.StandbyDestroyed)
					return true;
			}
			return false;
		}
	}
	
	// 特攻ダメージ送信
	private void SendSpecialDamage(string e) {
		// Each entry point runs its work as a coroutine, so the damage and mount variants can wait
		// a frame before reading the enemy's state again.
		StartCoroutine( SendSpecialDamageProc(e) );
	}
	
	// 特攻ダメージ送信（マウント用）
	private void SendSpecialMountDamage(string e) {
		StartCoroutine( SendSpecialMountDamageProc(e) );
	}
	
	// 特攻ダメージ送信（エフェクトなし）
	private void SendSpecialDamageWithoutEffect(string e) {
		StartCoroutine( SendSpecialDamageWithoutEffectProc(e) );
	}
	
	private IEnumerator SendSpecialDamageProc(string e) {
		// e is three comma-separated integers: the number of hits, this hit's number, and a shake
		// flag of 1. Example: 3,3,1 is the last of three hits with shake, so currentSendCount
		// resets to 0. The target is always specialAttackTargetInfo.
		string[] event_str = e.Split(',');
		string name = specialAttackTargetInfo.EnemyBean.ModelName;
		
		maxSendCount	  = int.Parse(event_str[0]);
		currentSendCount  = int.Parse(event_str[1]);
		isShakeEffect	  = (int.Parse(event_str[2])==1) ? true : false;
		
		bool isLast		  = false;
		if (maxSendCount == currentSendCount) { isLast = true; currentSendCount = 0; }
		bool isAlive	  = IsEnemyAlive(name);
		// A shield target still counts as alive while its shield entry has HP. The entry key is
		// the last character of the name parsed as a digit, so a name ending in 2 reads entry 2.
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(name)
			&& MonsterModelManager.GetInstance().GetEnemyModelBean(name).MonsterData is ShieldData
			&& ShieldManager.GetInstance().GetShieldInfoDictionary()[int.Parse(name.Substring(name.Length-1, 1))].CurrentHp > 0) {
			isAlive		  = true;
		}
		if (isAlive) { SendDamage(speed, attack, name, true); }
		// Waits one frame, then reads the state again, so the decisions below use the enemy's
		// state after this damage.
		yield return 0;
		isAlive	  = IsEnemyAlive(name);
		
		// On the last hit with shake, a surviving enemy is told to enter aerial damage.
		if (isLast && isAlive && isShakeEffect) {
			MonsterModelManager.GetInstance().GetEnemyModelDictionary()[name].Body.SendMessage("ChangeStateToAerialDamage");
		}
		
		// 撃破した場合は特攻の死亡判定フラグを立てる（２重呼び出し防止）
		if (!isAlive && isShakeEffect && !sendSpecialDamaFinishFlag) {
			// The message goes to whichever player the turn manager for the current connection
			// mode reports as attacking, not necessarily to this object.
			sendSpecialDamaFinishFlag = true;
			if (Toolbox.PhotonConnector.IsMultiplay) {
				NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
			} else if (Toolbox.BlueToothConnector.IsMultiplay) {
				MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
			} else {
				TurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
			}
		}
	}
	
	private IEnumerator SendSpecialDamageWithoutEffectProc(string e) {
		string[] event_str = e.Split(',');
		string name = specialAttackTargetInfo.EnemyBean.ModelName;
		
		maxSendCount	  = int.Parse(event_str[0]);
		currentSendCount  = int.Parse(event_str[1]);
		isShakeEffect	  = (int.Parse(event_str[2])==1) ? true : false;
		
		// This variant only resets the counter on the last hit and sends no follow-up state
		// messages.
		if (maxSendCount == currentSendCount) { currentSendCount = 0; }
		bool isAlive	  = IsEnemyAlive(name);
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(name)
			&& MonsterModelManager.GetInstance().GetEnemyModelBean(name).MonsterData is ShieldData
			&& ShieldManager.GetInstance().GetShieldInfoDictionary()[int.Parse(name.Substring(name.Length-1, 1))].CurrentHp > 0) {
			isAlive		  = true;
		}
		
		if (isAlive) { SendDamageWithoutEffect(speed, attack, name, BattleAudioManager.BattleSE.SkillAttack1); }
		yield return null;
	}
	
	private IEnumerator SendSpecialMountDamageProc(string e) {
		string[] event_str = e.Split(',');
		string name = specialAttackTargetInfo.EnemyBean.ModelName;
		
		maxSendCount	  = int.Parse(event_str[0]);
		currentSendCount  = int.Parse(event_str[1]);
		isShakeEffect	  = (int.Parse(event_str[2])==1) ? true : false;
		BattleAudioManager.BattleSE hitSe = BattleAudioManager.BattleSE.SkillAttack2;
		// Only hit number 1 or lower plays the SkillAttack2 sound; later hits in the sequence are
		// silent.
		if (currentSendCount > 1) hitSe = BattleAudioManager.BattleSE.None;
		
		bool isLast		  = false;
		if (maxSendCount == currentSendCount) { isLast = true; currentSendCount = 0; }
		bool isAlive	  = IsEnemyAlive(name);
		if (MonsterModelManager.GetInstance().GetEnemyModelDictionary().ContainsKey(name)
			&& MonsterModelManager.GetInstance().GetEnemyModelBean(name).MonsterData is ShieldData
			&& ShieldManager.GetInstance().GetShieldInfoDictionary()[int.Parse(name.Substring(name.Length-1, 1))].CurrentHp > 0) {
			isAlive		  = true;
		}
		if (isAlive) { SendMountDamage(speed, attack, name, hitSe); }
		yield return 0;
		isAlive  = IsEnemyAlive(name);
		
		// On the last mount hit, a surviving enemy gets the reversal message 0.6 s later.
		if (isLast && isAlive) {
			StartCoroutine( EnemyReversalMountProc(name) );
		}
	}
	
	// 逆マウント確定コール
	private IEnumerator EnemyReversalMountProc(string name) {
		yield return new WaitForSeconds(0.6f);
		// Indexes the dictionary directly, so the enemy must still be registered when the 0.6 s
		// wait ends.
		MonsterModelManager.GetInstance().GetEnemyModelDictionary()[name].Body.SendMessage("ChangeStateToMountReversal");
	}
#endregion
}
