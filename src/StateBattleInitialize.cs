using UnityEngine;
using System;

/// <summary>
/// バトルタイトル初期化ステート
/// </summary>
public class StateBattleInitialize : GarbezaStateBase
{ 
		/// <summary>
		/// The step run on each Exec. When it is null, nothing runs.
		/// </summary>
		private Action funcState = null;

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
		/// Bases the enter.
		/// </summary>
		/// <param name="before">Before.</param>
		public override void Enter (string before)
		{
				// The global menu may already be gone, so the null check guards the teardown.
				GlobalMenuFactory globalMenuFactory = GlobalMenuFactory.instance;
				if (globalMenuFactory != null) {
						globalMenuFactory.DestroyGlobalMenu ();
				}

				// マーク削除
				Toolbox.TapEffectManager.UnregisteredFromGesture ();

				// バトル初期化ステートへ
				funcState = this.StateInitialize;
		}
	
		/// <summary>
		/// Bases the exec.
		/// </summary>
		public override void Exec ()
		{
				// Exec only runs the current step, and each step picks the one that follows it.
				if (funcState != null) {
						funcState ();
				}
		}
	
		/// <summary>
		/// Bases the exit.
		/// </summary>
		/// <param name="next">Next.</param>
		public override void Exit (string next)
		{
		}
	
		/// <summary>
		/// ステート初期化：バトル
		/// </summary>
		private void StateInitialize ()
		{
				// Cleared first, so scene setup is requested only once. Exec then idles until the
				// setup callback installs StateNext.
				funcState = null;

		// シーンセットアップ
				Toolbox.SceneManager.SetupScene (SceneType.Battle, 0, () => {
			// ネクストステートへ
						funcState = this.StateNext;
				});

				if (Toolbox.PhotonConnector.IsMultiplay) {
						Debug.Log ("Initializing multiplayer warp feature!");
				} else {
						Debug.Log ("Initializing solo player warp feature!");
				}
		}
	
		/// <summary>
		/// ステートネクスト処理：バトルタイトル
		/// </summary>
		private void StateNext ()
		{
				// The word list is read before the battle screen is requested.
				Mirabex.Data.DataTango.ReadTangoList ("TangoJson");

		// バトル画面セットする
				Toolbox.UIManager.SetNextScreen (
						"ScreenBattle",				// 画面名
						null,							// 画面生成後コールバック
						null,							// 画面表示完了コールバック
						true,							// ポップアップキャンバス準備フラグ
						false							// 待機ロード画面挿入フラグ
				);

				// バトルメイン
				funcState = this.MonitorBattleMainPrefabTransform;
		}

		/// <summary>
		/// Polls every frame until the battle screen exists, then hands over to a main state
		/// exactly once.
		/// </summary>
		private void MonitorBattleMainPrefabTransform ()
		{
				if (ScreenBattle.Instance != null) {
						//タイトル終了
						funcState = null;
						
						//バトルメインへ
						GarbezaStateMachine p_stateMachine = gameObject.GetComponent<GarbezaStateMachine> (); 
				
						// Photon is checked before Bluetooth, so the online state wins if both
						// report multiplayer.
						if (Toolbox.PhotonConnector.IsMultiplay) {
								p_stateMachine.ChangeState ("StateBattleNtMultiMain");
						} else if (Toolbox.BlueToothConnector.IsMultiplay) {
								p_stateMachine.ChangeState ("StateBattleMultiMain");
						} else {
								p_stateMachine.ChangeState ("StateBattleMain");
						}
				}
		}
}
