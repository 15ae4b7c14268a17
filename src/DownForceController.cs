/*
 * Tracks a falling speed that decays frame by frame while one of three falling modes is active. A
 * Start method moves the component from Idle into a mode and sets a frame delay. Update then
 * counts frames and, once the delay is reached, reduces speed each frame with that mode's formula.
 * When speed goes negative, everything resets to Idle. SetSpeed and GetSpeed let other code supply
 * the starting speed and read the current one.
 */
using UnityEngine;

/**
 *	落下速度を計算する為のコントローラー
 * */
public class DownForceController : MonoBehaviour
{
	/**
	 * ステータスクラス
	 * */
	public class DownForceStatus
	{
		private DownForceState state;	// <= 現在の状態が入っている変数。
		
		/**
		 *	コンストラクタ
		 * */
		public DownForceStatus()
		{
			state = DownForceState.Idle;	// <= じっとして待機中。
		}

		/**
		 * 現ステータス
		 * */
		public DownForceState GetCurrentStatus()
		{
			return state;
		}
		
		/** 
		 * ステータスを変更
		 * */
		public void ChangeStatus(DownForceState state)
		{
			this.state = state;
		}
	}

	public class DownForceInfo
	{
		private double speed;
		private int perFrame;

		public DownForceInfo (double speed, int frame)
		{
			this.speed = speed;
			this.perFrame = frame;
		}

		public double Speed {
			get {
				return this.speed;
			}
			set {
				this.speed = value;
			}
		}

		public int Frame {
			get {
				return this.perFrame;
			}

			set {
				this.perFrame = value;
			}
			
		}


	}

	
	// 状態の種類。
	public enum DownForceState 
	{
		Idle,		// 待機中
		DownForce,			// ブロックから受けた落下
		GravityDownForce,	// 横から当たった時の落下
		MonsterDownForce,	// モンスターから当たる時の落下速度
		Suspend,		// 巻き戻しなどの時
	};

	/**
	 *  状態が入っている。
	 * */
	DownForceStatus status;

	/**
	 * フレームのカウント
	 */
	private int frameCount;
	/**
	 * 落下が発生する間隔
	 */
	private int perFrame;

	/**
	 * 落下スピード
	 * */
	private double speed;

	/**
	 * 中断するフレーム
	 */
	private int suspendFrame;
	
	/**
	 * 合計中断フレームカウント
	 */
	private int suspendCount;

	/**
	 * 中断した時の直前の状態
	 */
	private DownForceState lastState;


	// Use this for initialization
	void Start () {
		
		status = new DownForceStatus ();
		
	    frameCount = 0;
		speed = 0;
	}

	void Update () {
		switch (status.GetCurrentStatus()) {
		case DownForceState.Idle:
			break;
		case DownForceState.Suspend:
			suspendCount++;
			// Returns to the state saved in lastState after suspendFrame + 1 frames. For
			// suspendFrame 3, the count passes 3 on the fourth frame.
			if(suspendCount > suspendFrame) {
				status.ChangeStatus (lastState);
				suspendCount = 0;
			}
			break;
		case DownForceState.DownForce:			// ブロックから受けている

			// The reset does not break, so the rest of this case still runs once. frameCount
			// becomes 1, perFrame is 0, and the decay applied to speed 0 leaves it at 0.
			if(speed < 0) {
				status.ChangeStatus (DownForceState.Idle);
				speed = 0;
				perFrame = 0;
				suspendFrame = 0;
				frameCount = 0;
				suspendCount = 0;
			}

			this.frameCount++;
			// frameCount resets only when speed goes negative, so perFrame acts as a delay before
			// the first decay. After that, speed drops every frame.
			if (this.frameCount < this.perFrame) {
			    break;
			}

	
			if (speed > 5) {
				// Above 5 the loss is mostly 2.5 % of speed: 100 becomes 100 - 10*0.003 - 2.5 =
				// 97.47. At 5 or below the square-root term dominates: 4 becomes 4 - 2*1.08 - 0.4
				// = 1.44.
				this.speed = this.speed - Mathd.Sqrt(this.speed) * 0.003f - this.speed * 0.025f;
			} else {
				this.speed = this.speed - Mathd.Sqrt(this.speed) * 1.08f - this.speed * 0.1f;
			}
			this.lastState = DownForceState.DownForce;
			break;
		case DownForceState.GravityDownForce:	// 横から受けている
			if(speed < 0) {
				status.ChangeStatus (DownForceState.Idle);
				speed = 0;
				perFrame = 0;
				suspendFrame = 0;
				frameCount = 0;
				suspendCount = 0;
			}
			
			this.frameCount++;
			if (this.frameCount < this.perFrame) {
				break;
			}

			this.speed = this.speed - Mathd.Sqrt(this.speed) * 0.53f - this.speed * 0.06f;
			this.lastState = DownForceState.GravityDownForce;
			break;
		case DownForceState.MonsterDownForce:
			if(speed < 0) {
				status.ChangeStatus (DownForceState.Idle);
				speed = 0;
				perFrame = 0;
				suspendFrame = 0;
				frameCount = 0;
				suspendCount = 0;
			}
			
			this.frameCount++;
			if (this.frameCount < this.perFrame) {
				break;
			}

			this.speed = this.speed - Mathd.Sqrt(this.speed) * 0.002f - this.speed * 0.07f;

			this.lastState = DownForceState.MonsterDownForce;
			break;

		}


	}

    // あたり判定から求めた落下量を元に、落下処理を開始
	public void StartDownForce (int perFrame) {
		// Ignored unless Idle, so a fall already running keeps its mode and delay. The speed
		// itself comes from SetSpeed.
		if (status.GetCurrentStatus () == DownForceState.Idle) {
			this.perFrame = perFrame;
			status.ChangeStatus (DownForceState.DownForce);
		}
	}
	
	// あたり判定から求めた落下量を元に、落下処理を開始
	public void StartGravityDownForce (int perFrame) {
		if (status.GetCurrentStatus () == DownForceState.Idle) {
			this.perFrame = perFrame;
			status.ChangeStatus (DownForceState.GravityDownForce);
		}
	}
	
	// あたり判定から求めた落下量を元に、落下処理を開始
	public void StartMonsterDownForce (int perFrame) {
		if (status.GetCurrentStatus () == DownForceState.Idle) {
			this.perFrame = perFrame;
			status.ChangeStatus (DownForceState.MonsterDownForce);
		}
	}	
	
	/// <summary>
	/// Only the state changes. speed, frameCount and perFrame keep their values for a later start.
	/// </summary>
	public void StopDownForce() {
		if(status.GetCurrentStatus() != DownForceState.Idle) {
			status.ChangeStatus(DownForceState.Idle);
		}
	}

	/**
	 * 中止する場合はフレーム数を指定しておく
	 */
	public void Suspend (int suspend) {
		this.suspendFrame = suspend;
	}

	public void SetSpeed(double speed) {
		this.speed = speed;
	}

	public double GetSpeed() {
		return this.speed;
	}
}
