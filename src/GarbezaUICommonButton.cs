/*
 * Makes a GameObject act as a tap button that plays a SpriteStudio press animation, plays a sound
 * and notifies listeners. Start finds or builds the trace sprite and tracer, sets up an
 * in-loop-out player and starts its In part. A tap while Idle switches to Play, fires
 * AnimStartFunc, sends "OnTap" plus the object name to Toolbox.UIManager.MessageTarget, and plays
 * the Out part. When Out finishes, the state returns to Idle and AnimEndFunc and ButtonTapFunc
 * run; while in Play, Update copies the traced scale onto the transform. A separate long-press
 * path works through OnPress, FixedUpdate and OnPressProc, and a tap is ignored while a long press
 * is active.
 */
using UnityEngine;

public class GarbezaUICommonButton : MonoBehaviour {

	public bool isPlaySound = true;
	public bool TapAnimation = true; 

	private SsSprite				sprTrace;
	private SpriteStudioAnimTracer	animTracer;
	private SsSpritePlayerInLoopOut	ssSpritePlayer;

	// ボタンのアニメーション開始コールバック
	public System.Action<GameObject> AnimStartFunc;
	// ボタンのアニメーション終了コールバック
	public System.Action<GameObject> AnimEndFunc;
	// ボタンのアニメーション再生完了後のコールバック
	public System.Action<GameObject> ButtonTapFunc;
	// ボタンのタップ処理デリゲート

	public System.Action<GameObject> OnTapDelegate;
	// Tap時のSE
	public System.Action<MenuAudioManager.MenuSE> OnTapPlaySound;
	public MenuAudioManager.MenuSE OnTapPlaySoundChoice;

	private enum PlayState
	{
		Idle,
		Play,
		End
	};
	/// <summary>
	/// Idle accepts taps, and Play blocks further taps until ButtonTapAnimationAfterProcess resets
	/// the state.
	/// </summary>
	private PlayState state;

	// ボタン状態
	private bool disable = false;
	public bool Disable 
	{ 
		get{ return disable; } 
		set{ disable = value; }
	}

	// Press処理
	private bool bPressed = false;
	private bool bReleased = false;
	private bool bUsePressed = false;
	private float fPressedTime = 0.0f;
	/// <summary>
	/// Hold threshold in seconds, which PressedTime reads and writes.
	/// </summary>
	private float fPressedRange = 0.7f;

	public float PressedTime
	{
		get 
		{
			return fPressedRange;
		}
		set
		{
			fPressedRange = value;
		}
	}
	public System.Action<GameObject> pressedProc;
	public System.Action<GameObject> OnPressDelegate;

	// Use this for initialization
	void Start () {

		state = PlayState.Idle;

		// Sprite Player
		animTracer = gameObject.GetComponent<SpriteStudioAnimTracer>();
		// The tracer is only added when TapAnimation is on; with no tracer, no player is built and
		// taps finish at once.
		if( animTracer == null && TapAnimation )
		{
			animTracer = gameObject.AddComponent<SpriteStudioAnimTracer>();
		}
		string traceName = gameObject.name + "Trace";
		// The code looks for a child named "OkTrace" on a button "Ok", then any SsSprite in the
		// children, and as a last resort creates one from the basic button animation.
		Transform child = transform.Find( traceName );
		if( child != null )
		{
			sprTrace = child.GetComponent<SsSprite>();
		}
		else
		{
			sprTrace = gameObject.GetComponentInChildren<SsSprite>();
		}
		if( sprTrace == null )
		{
			sprTrace = SpriteStudioAnimUtility.CreateSSAnimObject2( traceName, "Data/assets/basic_button_ssa", gameObject );
		}
		if( animTracer != null && sprTrace != null )
		{
			animTracer.AddSSAnim( sprTrace, SSAnimTraceAttr.SS_SCALE_Y );

			ssSpritePlayer = new SsSpritePlayerInLoopOut();
			// In covers frames 0 to 0, Loop covers 0 to 5, and Out covers 6 to 11; In hands over
			// to Loop when it ends.
			ssSpritePlayer.Initialize( sprTrace, 0, 0, 0, 5, 6, 11 );
			ssSpritePlayer.In();
		}

		// delegate関数をセットする
		OnTapPlaySound = MenuAudioManager.Play;

		// 古い情報がある場合、破棄する
		UIEventTrigger eventTrigger 
			= gameObject.GetComponent<UIEventTrigger>();
		// Removes an onClick entry on the trigger that calls this component's OnClick. Only the
		// last match found by the loop is removed.
		if( eventTrigger != null )
		{
			EventDelegate delete = null;
			for( int i = 0; i < eventTrigger.onClick.Count; i++ )
			{
				EventDelegate del = eventTrigger.onClick[i];
				if( del.methodName == "OnClick" && del.target == this )
				{
					delete = del;
				}
			}
			if( delete != null )
			{
				eventTrigger.onClick.Remove( delete );
			}
		}
	}

	void Update () {

		if( state == PlayState.Play )
		{
			SetButtonAnimTrace();
		}

		// pressedProc runs every frame for as long as the long press stays active.
		if( bUsePressed && pressedProc != null )
		{
			pressedProc( gameObject );
		}
	}

	/// <summary>
	/// OnClick（タップした時）のイベント
	/// </summary>
	void OnClick()
	{
		// ボタンが無効化されている
		if( Disable == true )
		{
			return;
		}

		if( state == PlayState.Idle )
		{
			// Once a hold has become a long press, the release that follows does not count as a
			// tap.
			if( bUsePressed == true )
			{
				return;
			}

			// アニメーション開始
			state = PlayState.Play;

			if( AnimStartFunc != null )
			{
				AnimStartFunc( gameObject );
			}

			// クリックイベントメッセージ送信
			GameObject target = Toolbox.UIManager.MessageTarget;
			// With no message target, neither the message nor OnTapDelegate is sent, but the
			// animation and sound still run.
			if(target != null)
			{
				target.SendMessage( "OnTap" + this.name , SendMessageOptions.DontRequireReceiver );
				if( OnTapDelegate != null )
				{
					OnTapDelegate( gameObject );
				}
			}
			// アニメーション開始
			if( TapAnimation == true && ssSpritePlayer != null )
			{
				// Out calls back when its frames end; without a player, the end step runs at once.
				ssSpritePlayer.Out( ButtonTapAnimationAfterProcess );
			}
			else
			{
				ButtonTapAnimationAfterProcess();
			}
			// サウンド再生
			if( OnTapPlaySound != null && isPlaySound == true )
			{
				OnTapPlaySound( OnTapPlaySoundChoice );
			}
		}
	}
	
	private void ButtonTapAnimationAfterProcess()
	{
		state = PlayState.Idle;
		
		SetButtonAnimTrace();

		if( AnimEndFunc != null )
		{
			AnimEndFunc( gameObject );
		}
		
		if( ButtonTapFunc != null )
		{
			ButtonTapFunc( gameObject );
		}
	}

	/// <summary>
	/// トレース実行.
	/// </summary>
	private void SetButtonAnimTrace()
	{
		if( animTracer != null && sprTrace != null )
		{
			Vector3		position;
			float		rotation;
			Vector3		scale;
			float		transparence;
			
			bool bRet;
			
			bRet = animTracer.GetCurrentAnimState( out position, out rotation, out scale, out transparence, string.Empty );
			if( bRet == true )
			{
				// The whole traced scale replaces localScale.
				transform.localScale = scale;
			}
		}
	}

	void OnPress(bool isDown){
		// bReleased is only set by a release that follows a press, and a new press clears it; both
		// events restart the timer.
		if( bPressed && isDown == false ){
			bReleased = true;
		}
		else if( isDown ){
			bReleased = false;
		}

		bPressed = isDown;
		fPressedTime = Time.realtimeSinceStartup;
	}

	void FixedUpdate(){
		if( bPressed ){
			// A press at 10.0 s with a range of 0.7 becomes a long press at 10.8 s, because 0.8 >
			// 0.7.
			if( fPressedRange < ( Time.realtimeSinceStartup - fPressedTime ) ){
				bUsePressed = true;
			}
		}
		// A release counts here only after a long press; a short press is left to OnClick.
		if( bReleased && bUsePressed ){
			bReleased = false;
			bUsePressed = false;
			OnPressProc();
		}
	}

	private void OnPressProc(){
		// クリックイベントメッセージ送信
		GameObject target = Toolbox.UIManager.MessageTarget;
		if(target != null)
		{
			target.SendMessage( "OnPress" + this.name , SendMessageOptions.DontRequireReceiver );
			if( OnPressDelegate != null )
			{
				OnPressDelegate( gameObject );
			}
		}
	}

	/// <summary>
	/// Clears the press state and fires the long-press notification whether or not the threshold
	/// was reached.
	/// </summary>
	public void ForceButtonRelease(){
		bPressed = false;
		bUsePressed = false;
		fPressedTime = 0.0f;

		OnPressProc();
	}
}
