using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルで使うインスタンスのコンテナ.
/// </summary>
public static class Container {
	/// <summary>
	/// true=Multiturn
	/// </summary>
	public static bool IsMultiPlay = false;
	/// <summary>
	/// お絵かきをするクラス.
	/// </summary>
	public static MenchiDrawer MenchiDrawer;
	/// <summary>
	/// ステージをお絵かきするクラス.
	/// </summary>
	public static StageDrawer StageDrawer;
	/// <summary>
	/// キャラをお絵かきするだけのクラス.
	/// </summary>
	public static CharacterMaker CharacterMaker;
	/// <summary>
	/// 敵をお絵描きするだけのクラス.
	/// </summary>
	public static EnemyMaker EnemyMaker;
	/// <summary>
	/// タッチイベントを管理するコントローラー.
	/// </summary>
	public static TouchController TouchController;
	/// <summary>
	/// ターンのコントローラー.
	/// </summary>
	public static TurnController TurnController;
	/// <summary>
	/// 反射軌道のコントローラー.
	/// </summary>
	public static MenchiControllerBase MenchiController;
	/// <summary>
	/// 敵の攻撃を管理するコントローラー.
	/// </summary>
	public static EnemyAttackController EnemyAttackController;
	/// <summary>
	/// 必殺技を管理するコントローラー.
	/// </summary>
	public static SpecialSkillController SpecialSkillController;
	/// <summary>
	/// ステージに関する情報を管理するクラス.
	/// </summary>
	public static StageController StageController;
	/// <summary>
	/// 短冊に関する情報を管理するコントローラー.
	/// </summary>
	public static TankaControllerBase TankaController;
	/// <summary>
	/// バトル中のアイテムの情報を保持するクラス.
	/// </summary>
	public static GlobalStatusController GlobalStatusController;
	/// <summary>
	/// 複数人数時のターンのコントローラー.
	/// </summary>
	public static MultiTurnController MultiTurnController;
	/// <summary>
	/// ネットワーク対戦用ターンコントローラ.
	/// </summary>
	public static NetworkMultiTurnController NetworkMultiTurnController;
	/// <summary>
	/// Tango反応を受け取るクラス.
	/// </summary>
	public static TangoTapReceiver TangoTapReceiver;
	/// <summary>
	/// ステージ.
	/// </summary>
	public static GameObject Stage;
	/// <summary>
	/// ステージ最初のエリア.
	/// </summary>
	public static GameObject Area1;
	/// <summary>
	/// ステージ２番目のエリア.
	/// </summary>
	public static GameObject Area2;
	/// <summary>
	/// ステージ最初のエリアの矢印.
	/// </summary>
	public static GameObject Arrow1;
	/// <summary>
	/// ステージ２番目のエリアの矢印.
	/// </summary>
	public static GameObject Arrow2;
	/// <summary>
	/// バトル画面で使う色情報.
	/// </summary>
	public static BattleMapColor BattleMapColor;
	/// <summary>
	/// 演出管理用.
	/// </summary>
	public static GameObject ScreenBattle;
	/// <summary>
	/// プレイヤーが纏うオーラのエフェクト.メインオーラ.
	/// </summary>
	public static List<GameObject> MainAuraEffectList;
	/// <summary>
	/// プレイヤーが纏うオーラのエフェクト.サブオーラ.
	/// </summary>
	public static List<List<GameObject>> SubAuraEffectList;
	/// <summary>
	/// プレイヤーが纏うオーラのエフェクト.サブオーラのサイズを動的に調整するスクリプト.
	/// </summary>
	public static List<List<GarbezaParticleScaler>> SubAuraScalerList;
	/// <summary>
	/// 重力弾攻撃のエフェクト.
	/// </summary>
	public static GameObject GravityEffect;
	/// <summary>
	/// 反重力攻撃のエフェクト.
	/// </summary>
	public static GameObject AntiGravityEffect;
	/// <summary>
	/// 反ワープ攻撃のエフェクト.
	/// </summary>
	public static GameObject AntiWarpEffect;
	/// <summary>
	/// 邪神の紅虞のエフェクト.
	/// </summary>
	public static GameObject DamageWallEffect;
	/// <summary>
	/// 縁チェインの時のポーンエフェクトダメージ１回目.
	/// </summary>
	public static GameObject Bonds1stEffect;
	/// <summary>
	/// 縁チェインの時のポーンエフェクトダメージ２回目.
	/// </summary>
	public static GameObject Bonds2ndEffect;
	/// <summary>
	/// 縁チェインの時のポーンエフェクトダメージ３回目.
	/// </summary>
	public static GameObject Bonds3rdEffect;
	/// <summary>
	/// ダミー用のオブジェクト.
	/// </summary>
	public static GameObject Dummy;

	/// <summary>
	/// ガイド用のレイ発射装置.
	/// </summary>
	public static GameObject GuideMainRay;

	/// <summary>
	/// 反射したらこのガイドでレイを出す. 
	/// </summary>
	public static GameObject GuideReflectRay;

	/// <summary>
	/// プレイヤーの被ダメアニメーションコントローラ.
	/// </summary>
	public static RuntimeAnimatorController DamageAnimationController1;
	/// <summary>
	/// エネミーの被ダメアニメーションコントローラ.
	/// </summary>
	public static RuntimeAnimatorController DamageAnimationController2;
	/// <summary>
	/// エネミーの被ダメアニメーションコントローラ.
	/// </summary>
	public static RuntimeAnimatorController DamageAnimationController3;
	/// <summary>
	/// エネミーの被ダメアニメーションコントローラ.
	/// </summary>
	public static RuntimeAnimatorController DamageAnimationController4;

	/// <summary>
	/// プロパティ.現在のターンのオブジェクトを返却する.
	/// </summary>
	/// <value>The turn.</value>
	public static MonoBehaviour Turn {
		// Multiplayer with a live Photon connection uses the network controller, local multiplayer
		// the multi-turn controller, otherwise the single-player one.
		get {
			if (IsMultiPlay) {
				if (Toolbox.PhotonConnector.IsMultiplay) {
					return NetworkMultiTurnController;
				}

				return MultiTurnController;
			}

			return TurnController;
		}
	}

	/// <summary>
	/// オーラリストのデータのみ消去する処理.
	/// </summary>
	public static void ClearList() {
		// Only the aura lists are reset; every other reference is kept.
		MainAuraEffectList = null;
		SubAuraEffectList = null;
		SubAuraScalerList = null;
	}

	/// <summary>
	/// クリアします.
	/// </summary>
	public static void Clear() {
		// Resets every registry entry except AntiWarpEffect, which keeps its reference across a
		// Clear.
		IsMultiPlay = false;
		MenchiDrawer = null;
		StageDrawer = null;
		CharacterMaker = null;
		EnemyMaker = null;
		TouchController = null;
		TurnController = null;
		MenchiController = null;
		EnemyAttackController = null;
		SpecialSkillController = null;
		StageController = null;
		TankaController = null;
		GlobalStatusController = null;
		TangoTapReceiver = null;
		BattleMapColor = null;
		Stage = null;
		Area1 = null;
		Area2 = null;
		Arrow1 = null;
		Arrow2 = null;
		MultiTurnController = null;
		NetworkMultiTurnController = null;
		ScreenBattle = null;
		MainAuraEffectList = null;
		SubAuraEffectList = null;
		SubAuraScalerList = null;
		GravityEffect = null;
		AntiGravityEffect = null;
		DamageWallEffect = null;
		Bonds1stEffect = null;
		Bonds2ndEffect = null;
		Bonds3rdEffect = null;
		Dummy = null;
		GuideMainRay = null;
		GuideReflectRay = null;
		DamageAnimationController1 = null;
		DamageAnimationController2 = null;
		DamageAnimationController3 = null;
		DamageAnimationController4 = null;
	}
}
