/// <summary>
/// Begin is 0, and WaitTutorial comes last at 8.
/// </summary>
public enum MenchiState
{
	Begin,		//開始処理
	Idle,		//通常状態
	Start,		//開始演出
	TapTarget,	//下テロップの目押し演出
	Menchi,		//目押し演出
	End,		//終了演出
	Cancel,		//目押し演出が発動しなかった時の処理
	Wait,		//待機状態
	WaitTutorial, // チュートリアルメッセージ待機
}
