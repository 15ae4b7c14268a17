/*
 * Builds the multiplayer battle scene; StateBattleInitialize switches here when
 * Toolbox.BlueToothConnector.IsMultiplay is true and Toolbox.PhotonConnector.IsMultiplay is false.
 * Enter runs Init, which creates the same Container effects and five of the same prefabs as
 * StateBattleMain but swaps in MultiBattleController and loads multiplayer player data. It sets
 * Container.IsMultiPlay to true and resets MultiPlayManager's player numbers. Unlike the
 * single-player state it does not stop the current music first, skips the interruption boss-track
 * and raid checks, and clears BattleAudioManager on Exit.
 */
using UnityEngine;

public class StateBattleMultiMain : GarbezaStateBase
{
		// プレハブパス
		private string prefabPath1 = "Prefabs/Screen/BattleMain/";
		/// <summary>
		/// Only MultiBattleController loads from this folder; the other five prefabs come from
		/// prefabPath1.
		/// </summary>
		private string prefabPath2 = "Prefabs/Screen/MultiBattleMain/";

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
		/// The before argument is ignored, and Init runs again on every entry, instantiating fresh
		/// prefab copies each time.
		/// </summary>
		public override void Enter (string before)
		{		
				Init ();
		}
	
		public override void Exec ()
		{
		}
	
		public override void Exit (string next)
		{		//削除
				// Clears the BattleAudioManager that Init initialized, on every exit from this
				// state.
				BattleAudioManager.Instance.Clear ();
		}
	
		private void StateInitialize ()
		{
		}
	
		private void StateNext ()
		{
		}

		private void Init ()
		{
				//stageNumberからimage(map_edit(materialsImageの所)から読み込んで必要なものを全部Container.ItemDataにぶち込む
				Container.ScreenBattle = gameObject;
				// Container.ScreenBattle is assigned just before this call, ahead of the effect
				// blocks that parent to its transform.
				DataConverter.GetInstance ().MakeStageInfo ();
		
				//マルチプレイなら
				DataConverter.GetInstance ().SetMultiPlayerYankeeInfo ();


		
				//バトルのプレハブを生成
				Object Cameraprefab = Resources.Load (prefabPath1 + "BattleCamera");
				Object drawerprefab = Resources.Load (prefabPath1 + "BattleDrawer");
				Object makerprefab = Resources.Load (prefabPath1 + "BattleMaker");
				Object Managerprefab = Resources.Load (prefabPath1 + "BattleManager");
				// A name Resources.Load cannot find returns null, and the matching
				// Object.Instantiate below then throws.
				Object Controllerprefab = Resources.Load (prefabPath2 + "MultiBattleController");
				Object pad = Resources.Load (prefabPath1 + "BattlePad");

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
						// Built only while null, so a pool left by an earlier single- or
						// multiplayer battle is reused; index 0 to 4 holds e0200 to e0208 in steps
						// of 2.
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

			
						// The same 5 by 5 pool as the single-player state: SubAuraEffectList[i][j]
						// and SubAuraScalerList[i][j] refer to one effect and its scaler.
						Container.SubAuraEffectList = new System.Collections.Generic.List<System.Collections.Generic.List<GameObject>> ();
						Container.SubAuraScalerList = new System.Collections.Generic.List<System.Collections.Generic.List<GarbezaParticleScaler>> ();
						for (int i = 0; i < 5; ++i) {
								System.Collections.Generic.List<GameObject> EffectList = new System.Collections.Generic.List<GameObject> ();
								System.Collections.Generic.List<GarbezaParticleScaler> ScalerList = new System.Collections.Generic.List<GarbezaParticleScaler> ();

				
								// Copy names are "e020" plus i*2; for example i = 3 gives e0206,
								// the same asset as MainAuraEffectList[3].
								for (int j = 0; j < MAX_NUM; ++j) {
										//スケール調整用スクリプトをセット
										GameObject p_auraEffect = Toolbox.ObjectManager.CreateObject ("e020" + (i * 2).ToString ()) as GameObject;
										p_auraEffect.transform.parent = gameObject.transform;
										// Each copy gets its own new GarbezaParticleScaler, stored
										// at the matching position in ScalerList.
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
						// Each single effect below is built only while its Container field is
						// null, hung under Container.ScreenBattle and left inactive.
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
						// Same e0009 asset as AntiGravityEffect, but this block does not recolor
						// its children; since StateBattleMain skips creation when the field is
						// set, an effect made here keeps the prefab's colors there too.
						Container.AntiWarpEffect = 
								Toolbox.ObjectManager.CreateObject ("e0009") as GameObject;
						Container.AntiWarpEffect.transform.parent = Container.ScreenBattle.transform;
						Container.AntiWarpEffect.SetActive (false);
			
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
						// Empty, inactive placeholder named dummy, parented under
						// Container.ScreenBattle.
						Container.Dummy = new GameObject ("dummy");
						Container.Dummy.transform.parent = Container.ScreenBattle.transform;
						Container.Dummy.SetActive (false);
				}

				if (Container.GuideMainRay == null) {
						// Two separate e0020 instances, each with its own CharacterGuideController
						// added on its RadarLineMesh descendant; a null search result would make
						// .gameObject throw.
						Container.GuideMainRay = Toolbox.ObjectManager.CreateObject ("e0020") as GameObject;
						Container.GuideMainRay.transform.parent = Container.ScreenBattle.transform;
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
						// A failed as cast leaves the field null, so a later Init retries the
						// load.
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
		
				// Marks the shared Container as multiplayer; StateBattleMain sets it back to
				// false.
				Container.IsMultiPlay = true;
		
				// Toolboxに問い合わせる
				string p_audioName = DataConverter.GetInstance ().GetBgmName ();

				// BGMを再生する
				
				if (Toolbox.DebugManager.IsSoundTest) {
						// Sound-test mode overrides the BGM name; this state has no interruption
						// or boss-track check.
						p_audioName = Toolbox.DebugManager.GetCurrentBgmSet (BgmSetType.BattleMain);
				}

				Toolbox.AudioManager.PlayMusic (p_audioName);

				// サウンド再生状況管理の初期化
				BattleAudioManager.Instance.Initialize ();
			
				//ドロップアイテム表示を初期化
				DropItemManager.GetInstance ().Init ();


				//PlayerNumberを初期化(=-1に初期化)
				MultiPlayManager.GetInstance ().InitPlayerNumberList ();

				// Turns the clear camera off, as the single-player setup also does.
				CameraManager.GetInstance ().SetClearCameraActive (false);
		}

}
