/*
 * Each frame, animates a LineRenderer's width and the position of its second point along
 * AnimationCurves. Each animation has its own timer that either stops or loops, and Reset restarts
 * both.
 */
using UnityEngine;

public class LineRendererController : MonoBehaviour {

	public LineRenderer Line;
	public float		WidthValue = 1.0f;					// 基本幅
	public AnimationCurve WidthCurve = new AnimationCurve();// 幅制御カーブ
	public float		WidthAnimTime = 0.5f;				// 再生時間
	public bool			WidthLoop;							// ループ
	private float		widthTimer    = 0.0f;				// 再生したい場合は0.0fからのタイマー

	public Vector3		Destination = Vector3.zero;			// 伸ばす場合の到達点
	public AnimationCurve LengthCurve = new AnimationCurve();// 伸ばす場合のカーブ
	public float		LengthAnimTime = 0.5f;				// 最大までののびる時間
	public bool			LengthLoop;							// loopするか
	private float		lengthTimer = 0.0f;					// 伸ばす場合のタイマー

	void Awake(){
		if(Line == null){
			Line = GetComponent<LineRenderer>();
		}
	}

	public void Reset(){
		widthTimer = 0.0f;
		lengthTimer = 0.0f;
	}

	private void updateWidth(){
		// The timer is advanced before the curve is read, so the last frame samples past 1: with
		// WidthAnimTime 0.5 and the timer at 0.52, the curve is read at 1.04.
		if(widthTimer > WidthAnimTime){//終了しているなら何もしない
			return;
		}
		widthTimer += Time.deltaTime;
		float timeRate = WidthCurve.Evaluate(widthTimer/WidthAnimTime);//0-1
		float wv = timeRate*WidthValue;//基本幅を超えることもある
		Line.SetWidth(wv,wv);
		
		//loop
		if(widthTimer > WidthAnimTime && WidthLoop){
			widthTimer = 0.0f;
		}
	}
	
	private void updateLength(){
		if(lengthTimer > LengthAnimTime){//終了しているなら何もしない
			return;
		}
		Vector3 start = Vector3.zero;//始点は今のところ変更するつもりはないのでローカル０設置
		lengthTimer += Time.deltaTime;
		float timeRate = LengthCurve.Evaluate(lengthTimer/LengthAnimTime);//カーブで動かす
		// Point 1 moves from the local origin toward Destination by the curve value, so 0.5 puts
		// it halfway.
		Vector3 pos = Vector3.Lerp(start,start+Destination,timeRate);//長さ計算
		Line.SetPosition(1,pos);//有効位置をセット、0は始点なので変えない
		
		//ループ
		if(lengthTimer > LengthAnimTime && LengthLoop){
			lengthTimer = 0.0f;
		}
	}
	
	void Update () {
		updateWidth();
		updateLength();
	}
}
