/// <summary>
/// Values are explicit. Start-up and sync waits use 0 to 11, the turn loop and rewards use 12 to
/// 26, and continue, disconnect and extra sync states use 27 to 42. New states can go after 42
/// without renumbering the others.
/// </summary>
public enum MultiTurnState : int
{
	Begin					= 0,	//開始
	WaitAllClientEndStart	= 1,	//全モデルのアニメーション完了待ち
	WaitEndStartHost		= 2,	//ホストがロジック上で開始が完了するまで待機
	WaitAllClientStartSync	= 3,	//全クライアントがホストと同期完了するまで待機
	WaitEndStartClient		= 4,	//クライアントのロジックが完了するのを待つ
	WaitAllClientSyncData	= 5,	//ホスト含む全クライアントがタップとかの同期データの送信を完了するまで待機
	WaitRecieveSyncDdata	= 6,	//同期データ受け取り
	SyncTouchData			= 7,	//タップやキャラ吹っ飛び時の同期
	WaitAllClientEnemyAttackEnd				= 8,	//全クライアントの敵攻撃演出が終わるのを待つ
	WaitEnemyAttackEndSync					= 9,	//全クライアントの敵攻撃演出とダメージ処理が終わるのを待つ
	WaitAllEnemyDeadSync					=10,	//全クライアントの敵死亡チェックが完了するまで	
	WaitStart				=11,	//ターン開始待ち
	Idle					=12,	//アイドル状態
	TurnWait				=13,	//ターン開始を待つ状態
	TurnReady				=14,	//タップ検知待ち状態
	Turn					=15,	//前回のタップでプレイヤーキャラクターが動いている状態
	WaitPlayerStop			=16,	//プレイヤーキャラクターが停止するのを待つ
	EnemyAttack				=17,	//敵の特殊攻撃時、演出＆攻撃
	WaitEnemyAttack			=18,	//敵の特殊攻撃を終えるまで待つ
	WaitMenchi				=19,	//目押し演出
	WaitMoveStage			=20,	//ステージの移行演出が終わるのを待つ
	WaitEnd					=21,	//マルチモードの終了演出終わり待ち
	WaitBossRun				=22,	//ボスが画面上部に現れるまで待つ
	WaitReward				=23,	//報酬画面表示中
	WaitBossAnger			=24,	//最終決戦モードの怒りモードになるまで待つ
	WaitRewardNextReady		=25,	//次マルチ画面へ行くタップ待ち状態
	WaitRewardNext			=26,	//次マルチ画面へ行くタップ待ち状態
	WaitClientCanRecieveContinue	=27,
	WaitRecieveHostContinueData		=28,
	WaitSelectContinue				=29,
	WaitEnemyAttackEndSyncProcWait	=30,
	WaitTankaFailedProc		=31,
	WaitTankaSuccessProc	=32,
	WaitDisconnectProc		=33,
	WaitMenchiTarget		=34,
	WaitTurnProcSyncEnd		=35,
	WaitAllClientTurnProcEnd	=36,	//同期時のキャラ強制停止対策
	WaitEnemyAttackStartSyncEnd	=37,	//敵攻撃開始同期が終わるのを待つ
	WaitAllClientEnemyAttackStartEnd	=38,	//全クライアントの敵攻撃開始が終わるのを待つ

	WaitEnemyAttackEndSyncEnd		=39,	//全クライアントの敵攻撃終了が終わるのを待つ
	WaitAllClientEnemyAttackEndEnd	=40,	//全クライアントの敵攻撃終了が終わるのを待つ

	WaitAdditionalAtack				=41,	//追加攻撃待ち
	AdditionalAtack					=42,	//追加攻撃中
}
