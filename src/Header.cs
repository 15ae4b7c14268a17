/// <summary>
/// Idle is the default value, so an unset touch state reads as nothing detected.
/// </summary>
public enum TouchState
{
	Idle,		//!<@brief 未検知
	Start,		//!<@brief タッチ開始
	ShowRayMove,	//!<@brief ドラッグ開始（発射タイミングの表示は開始する）
	Move,		//!<@brief ドラッグ中
	End,		//!<@brief タッチ終了
	Hold,		//!<@brief 押しっぱなし
	Out,		//!<@brief タッチ領域外へ出た
}

/// <summary>
/// Members have implicit values from 0 in declaration order, so reordering changes every value
/// stored or compared as a number.
/// </summary>
public enum TurnState
{
	Begin,
	WaitStart,
	Idle,
	TurnWait,
	TurnReady,
	Turn,				// ターン開始要求
	WaitPlayerStop,
	EnemyAttack,
	WaitEnemyAttack,
	WaitMenchi,
	WaitMoveStage,		// 移動演出を待つ。
	WaitEnd,
	WaitBossRun,		// 逃げ演出待ち。
	WaitReward,
	WaitBossAnger,		// BOSSの怒り演出待ち。
	WaitRewardNextReady,// 次へ進むのボタンが出るのを待つ。
	WaitRewardNext,		// 次のバトル情報があれば、遷移する。
	WaitTutorial,
	WaitAdditionalAtack,// 追撃を発動する待ち。
	AdditionalAtack,	// 追撃中。
}


/// <summary>
/// チュートリアル進行度。STARTに_xxを付けることは認められていない。
/// バリエーションに追加する時は、ENUM最後尾に足していく。
/// </summary>
public enum TutorialProgress
{
	/// <summary>
	/// Values are implicit and ordered, so new steps go only at the end; inserting one shifts every
	/// later value.
	/// </summary>
	None,			// どこにも以ない（未達成
	Title,			// タイトル
	TermsOfService,	// 利用規約
	NameEntry,		// プレイヤー名入力
	CharacterChoice,// キャラ選択を選んだ（完了前なだけなので、これをそのまま現在地にすると死ぬ。
	CharacterChoiceDecide,//キャラ選択をほんとに-を完了した（
	Prologue,		// プロローグ終わった（
	Battle1,		// バトル＋リザルトまで終わった
	Battle2,		// バトル２、＋リザルトまで
	BantyouAppear,	// 伴トロール出現演出まで表示した。
	ResultBonus,	// リザルトボーナスまで表示。
	ResultBattle,	// リザルトバトルまで表示
	CardGet,		// 手に入る画面まで表示。
	Announcement,	// お告げ（番犬先生　初ログインお知らせ）をまで表示。
	Home,			// ホームまで表示。（チュートリアル終了）
};
