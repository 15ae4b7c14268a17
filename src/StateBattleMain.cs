/*
 * Builds the single-player battle scene when the state machine enters this state;
 * StateBattleInitialize switches here when neither Toolbox.PhotonConnector.IsMultiplay nor
 * Toolbox.BlueToothConnector.IsMultiplay is true. Enter runs Init, and Exec and Exit do nothing.
 * Init fills stage and player data and instantiates six battle prefabs under this object. It then
 * creates the shared effects and damage animation controllers in Container, skipping any field
 * that is already non-null. Finally it chooses and starts the BGM, resets audio tracking, drop
 * items and, for raid quests, raid damage, and turns the clear camera off.
 */
using UnityEngine;

public class StateBattleMain : GarbezaStateBase
{
		// プレハブパス
		private string prefabPath = "Prefabs/Screen/BattleMain/";

		// Use this for initialization
		void Awake ()
		{
		
		}

		// Use this for initialization
		void Start ()
		{

		}
	
		// Update is called once per frame
		void Update ()
		{
		}
	
		/// <summary>
		/// The before argument is ignored; every entry reruns Init, which instantiates fresh prefab
		/// copies each time while Container effects made by an earlier entry are kept.
		/// </summary>
		public override void Enter (string before)
		{		

				Init ();
		}
	
		public override void Exec ()
		{
		}
	
		/// <summary>
		/// Nothing that Init created is destroyed or reset on exit.
		/// </summary>
		public override void Exit (string next)
		{
		}
	
		private void StateInitialize ()
		{
		}
	
		private void StateNext ()
		{
		}

		private void Init ()
		{
				// Stops the music already playing, passing 0.6f, before the track chosen near the
				// end of Init starts.
				Toolbox.AudioManager.StopMusic (0.6f);


				// Must precede the effect blocks below, which parent their objects to
				// Container.ScreenBattle.transform; at this point that is this object's transform.
				Container.ScreenBattle = gameObject;
				//stageNumberからimage(map_edit(materialsImageの所)から読み込んで必要なものを全部Container.ItemDataにぶち込む
				DataConverter.GetInstance ().MakeStageInfo ();
		
				//普通のバトルなら
				DataConverter.GetInstance ().SetPlayerYankeeInfo ();
		
				//バトルのプレハブを生成
				Object Cameraprefab = Resources.Load (prefabPath + "BattleCamera");
				// All six prefabs load from prefabPath; a name that Resources.Load cannot find
				// returns null, and Object.Instantiate on null throws before any parenting
				// happens.
				Object drawerprefab = Resources.Load (prefabPath + "BattleDrawer");
				Object makerprefab = Resources.Load (prefabPath + "BattleMaker");
				Object Managerprefab = Resources.Load (prefabPath + "BattleManager");
				Object Controllerprefab = Resources.Load (prefabPath + "BattleController");
				Object pad = Resources.Load (prefabPath + "BattlePad");

				GameObject Camera = Object.Instantiate (Cameraprefab) as GameObject;
				GameObject drawer = Object.Instantiate (drawerprefab) as GameObject;
				GameObject maker = Object.Instantiate (makerprefab) as GameObject;
				GameObject Manager = Object.Instantiate (Managerprefab) as GameObject;
				GameObject Controller = Object.Instantiate (Controllerprefab) as GameObject;
				GameObject pad1 = Object.Instantiate (pad) as GameObject;

				Camera.transform.parent = gameObject.transform;
				drawer.transform.parent = gameObject.transform;
				maker.transform.parent = gameObject.transform;
				Manager.transform.parent = gameObject.transform;
				Controller.transform.parent = gameObject.transform;
				pad1.transform.parent = gameObject.transform;

				//オーラエフェクトリスト生成

				if (Container.MainAuraEffectList == null) {
						// Built only while the list is null, so the five main aura effects are
						// made once and reused as long as Container holds them; index 0 to 4 holds
						// e0200, e0202, e0204, e0206 and e0208 in that order.
						Container.MainAuraEffectList = new System.Collections.Generic.List<GameObject> ();

						//ゲームに使用されるオーラエフェクト
						GameObject AuraEffect_1 = Toolbox.ObjectManager.CreateObject ("e0200") as GameObject;
						GameObject AuraEffect_2 = Toolbox.ObjectManager.CreateObject ("e0202") as GameObject;
						GameObject AuraEffect_3 = Toolbox.ObjectManager.CreateObject ("e0204") as GameObject;
						GameObject AuraEffect_4 = Toolbox.ObjectManager.CreateObject ("e0206") as GameObject;
						GameObject AuraEffect_5 = Toolbox.ObjectManager.CreateObject ("e0208") as GameObject;


						AuraEffect_1.transform.parent = gameObject.transform;
						AuraEffect_2.transform.parent = gameObject.transform;
						AuraEffect_3.transform.parent = gameObject.transform;
						AuraEffect_4.transform.parent = gameObject.transform;
						AuraEffect_5.transform.parent = gameObject.transform;

						// Every main aura effect starts inactive; this block only creates and
						// registers them.
						AuraEffect_1.SetActive (false);
						AuraEffect_2.SetActive (false);
						AuraEffect_3.SetActive (false);
						AuraEffect_4.SetActive (false);
						AuraEffect_5.SetActive (false);


						Container.MainAuraEffectList.Add (AuraEffect_1);
						Container.MainAuraEffectList.Add (AuraEffect_2);
						Container.MainAuraEffectList.Add (AuraEffect_3);
						Container.MainAuraEffectList.Add (AuraEffect_4);
						Container.MainAuraEffectList.Add (AuraEffect_5);
				}

				if (Container.SubAuraEffectList == null) {
						int MAX_NUM = 5;		//最大同時発生数
			
						// Builds a 5 by 5 pool: outer index i picks the aura kind, inner index j
						// one of MAX_NUM copies of it.
						Container.SubAuraEffectList = new System.Collections.Generic.List<System.Collections.Generic.List<GameObject>> ();
						// SubAuraScalerList is created only inside this block, so it is set
						// exactly when SubAuraEffectList is, and entry [i][j] is the scaler on
						// SubAuraEffectList[i][j].
						Container.SubAuraScalerList = new System.Collections.Generic.List<System.Collections.Generic.List<GarbezaParticleScaler>> ();

						for (int i = 0; i < 5; ++i) {
								System.Collections.Generic.List<GameObject> EffectList = new System.Collections.Generic.List<GameObject> ();
								System.Collections.Generic.List<GarbezaParticleScaler> ScalerList = new System.Collections.Generic.List<GarbezaParticleScaler> ();

				
								// Each copy's name is "e020" plus i*2: i = 0 gives e0200 and i = 4
								// gives e0208, matching MainAuraEffectList[i]; the outer bound of
								// 5 keeps i*2 one digit, since i = 5 would give e02010.
								for (int j = 0; j < MAX_NUM; ++j) {
										//スケール調整用スクリプトをセット
										GameObject p_auraEffect = Toolbox.ObjectManager.CreateObject ("e020" + (i * 2).ToString ()) as GameObject;
										p_auraEffect.transform.parent = gameObject.transform;
										// A new GarbezaParticleScaler is attached to each copy,
										// and that same reference goes into ScalerList at the
										// position matching the effect in EffectList.
										GarbezaParticleScaler p_particleScaler = p_auraEffect.AddComponent<GarbezaParticleScaler> ();
					
										//全部無効化
										p_auraEffect.SetActive (false);

										EffectList.Add (p_auraEffect);
										ScalerList.Add (p_particleScaler);
								}
				
								//リスト追加
								Container.SubAuraEffectList.Add (EffectList);
								Container.SubAuraScalerList.Add (ScalerList);
						}

				}

				//重力エフェクト
				if (Container.GravityEffect == null) {
						// This and each single effect below is built only while its Container
						// field is null, hung under Container.ScreenBattle and left inactive.
						Container.GravityEffect = 
								Toolbox.ObjectManager.CreateObject ("e0008") as GameObject;//重力エフェクト(闘飛竜旧作のあれです)
						Container.GravityEffect.transform.parent = Container.ScreenBattle.transform;
						Container.GravityEffect.SetActive (false);
				}

				//反重力エフェクト
				if (Container.AntiGravityEffect == null) {
						Container.AntiGravityEffect = 
								Toolbox.ObjectManager.CreateObject ("e0009") as GameObject;//(重力エフェクト(闘飛竜旧作のあれです))
						Container.AntiGravityEffect.transform.parent = Container.ScreenBattle.transform;
						Container.AntiGravityEffect.SetActive (false);
				}

				//反ワープエフェクト
				if (Container.AntiWarpEffect == null) {
						// A second instance of the same e0009 asset as AntiGravityEffect, set
						// apart by the recolor below.
						Container.AntiWarpEffect = 
								Toolbox.ObjectManager.CreateObject ("e0009") as GameObject;
						Container.AntiWarpEffect.transform.parent = Container.ScreenBattle.transform;
						Container.AntiWarpEffect.SetActive (false);
			
						// The prefab needs children named baria_waku2 and baria_waku: FindChild
						// returns null otherwise and reading .gameObject throws. Both particle
						// systems get start color RGB (0.3, 0.2, 1.0).
						GameObject p_Second = Container.AntiWarpEffect.transform.FindChild ("baria_waku2").gameObject;
						p_Second.transform.GetComponent<ParticleSystem> ().startColor = new Color (0.3f, 0.2f, 1.0f);
			
						GameObject p_First = Container.AntiWarpEffect.transform.FindChild ("baria_waku").gameObject;
						p_First.transform.GetComponent<ParticleSystem> ().startColor = new Color (0.3f, 0.2f, 1.0f);

				}

				//ダメージ壁エフェクト
				if (Container.DamageWallEffect == null) {
						Container.DamageWallEffect = 
								Toolbox.ObjectManager.CreateObject ("e0302") as GameObject;
						Container.DamageWallEffect.transform.parent = Container.ScreenBattle.transform;

						Container.DamageWallEffect.SetActive (false);

				}

				//絆1 2 3エフェクト
				if (Container.Bonds1stEffect == null) {
						// Three separate bond effects, e0310, e0311 and e0312, each created and
						// disabled on its own null check.
						Container.Bonds1stEffect = 
								Toolbox.ObjectManager.CreateObject ("e0310") as GameObject;
						Container.Bonds1stEffect.transform.parent = Container.ScreenBattle.transform;
			
						Container.Bonds1stEffect.SetActive (false);
				}
				if (Container.Bonds2ndEffect == null) {
						Container.Bonds2ndEffect = 
								Toolbox.ObjectManager.CreateObject ("e0311") as GameObject;
						Container.Bonds2ndEffect.transform.parent = Container.ScreenBattle.transform;

						Container.Bonds2ndEffect.SetActive (false);
				}
				if (Container.Bonds3rdEffect == null) {
						Container.Bonds3rdEffect = 
								Toolbox.ObjectManager.CreateObject ("e0312") as GameObject;
						Container.Bonds3rdEffect.transform.parent = Container.ScreenBattle.transform;
			
						Container.Bonds3rdEffect.SetActive (false);
				}

				//ゲストエフェクト用ダミー
				if (Container.Dummy == null) {
						// An empty GameObject named dummy made with new GameObject rather than
						// CreateObject, parented and disabled like the effects.
						Container.Dummy = new GameObject ("dummy");
						Container.Dummy.transform.parent = Container.ScreenBattle.transform;
						Container.Dummy.SetActive (false);
				}

				if (Container.GuideMainRay == null) {
						// GuideMainRay and GuideReflectRay are two separate e0020 instances, each
						// getting its own CharacterGuideController on its RadarLineMesh
						// descendant.
						Container.GuideMainRay = Toolbox.ObjectManager.CreateObject ("e0020") as GameObject;
						Container.GuideMainRay.transform.parent = Container.ScreenBattle.transform;
						// If FindChildRecursively returns null, reading .gameObject on its result
						// throws.
						GameObject p_parent = GarbezaUIUtility.FindChildRecursively (Container.GuideMainRay.transform, "RadarLineMesh").gameObject;
						p_parent.AddComponent<CharacterGuideController> ();
						Container.GuideMainRay.SetActive (false);
				}
				if (Container.GuideReflectRay == null) {
						Container.GuideReflectRay = Toolbox.ObjectManager.CreateObject ("e0020") as GameObject;
						Container.GuideReflectRay.transform.parent = Container.ScreenBattle.transform;
						GameObject p_parent = GarbezaUIUtility.FindChildRecursively (Container.GuideReflectRay.transform, "RadarLineMesh").gameObject;
						p_parent.AddComponent<CharacterGuideController> ();
						Container.GuideReflectRay.SetActive (false);
				}

				//ダメージアニメーション（先にロードしてアセットライブラリにいれとかないとあかんので）
				if (Container.DamageAnimationController1 == null) {
						// The as cast gives null when CreateObject returns something other than a
						// RuntimeAnimatorController; the field then stays null and the next Init
						// tries again.
						Container.DamageAnimationController1 =   //ダメージアセット（１）
								Toolbox.ObjectManager.CreateObject ("Kakimoji_m30_0001_000") as RuntimeAnimatorController;
				}
				if (Container.DamageAnimationController2 == null) {
						Container.DamageAnimationController2 =   //ダメージアセット（２）
								Toolbox.ObjectManager.CreateObject ("Kakimoji_m30_0002_000") as RuntimeAnimatorController;
				}
				if (Container.DamageAnimationController3 == null) {
						Container.DamageAnimationController3 =   //ダメージアセット（３）
								Toolbox.ObjectManager.CreateObject ("Kakimoji_m30_0003_000") as RuntimeAnimatorController;
				}
				if (Container.DamageAnimationController4 == null) {
						Container.DamageAnimationController4 =   //ダメージアセット（４）
								Toolbox.ObjectManager.CreateObject ("Kakimoji_m30_0004_000") as RuntimeAnimatorController;
				}

		
				// Marks the shared Container as single-player; StateBattleMultiMain sets the same
				// flag to true.
				Container.IsMultiPlay = false;
		
				// Toolboxに問い合わせる
				string p_audioName = DataConverter.GetInstance ().GetBgmName ();
				
				// バトル中に割り込みが入ったかどうか
				if (InterruptionManager.GetInstance ().IsInterrupted ()) {
						// The boss track replaces the normal one only when both checks hold: the
						// battle was interrupted and InterruptionManager reports a boss map.
						if (InterruptionManager.GetInstance ().IsBossMap ()) {
								p_audioName = DataConverter.GetInstance ().GetBossBgmName ();
						}
				}
				// Sound-test mode is checked last, so its track wins over both the normal and the
				// boss choice.
				if (Toolbox.DebugManager.IsSoundTest) {
						p_audioName = Toolbox.DebugManager.GetCurrentBgmSet (BgmSetType.BattleMain);
				}

				// BGMを再生する
				Toolbox.AudioManager.PlayMusic (p_audioName);

				// サウンド再生状況管理の初期化
				BattleAudioManager.Instance.Initialize ();

				//ドロップアイテム表示を初期化
				DropItemManager.GetInstance ().Init ();

				// レイド限定
				if (Mirabex.Data.SelectQuestInfo.IsRaidEventQuest) {
						// Raid damage restarts at 0 only for raid event quests; other quests leave
						// RaidDamage as it was.
						RaidManager.GetInstance ().RaidDamage = 0;
				}

				// Turns the clear camera off at the start of every battle set up here.
				CameraManager.GetInstance ().SetClearCameraActive (false);
		}

}
