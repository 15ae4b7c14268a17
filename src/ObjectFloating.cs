/*
 * Animates a pickup that pops in and then hovers. Update runs whichever method _state holds.
 * StateStartInitialize spawns the e0330 effect and sets a random yaw, and StateStartUpdate pulses
 * the scale and spins for one second. StateInitialize then resets scale and timer, and
 * StateWaiting bobs and turns the object with no end state.
 */
using UnityEngine;

public class ObjectFloating : MonoBehaviour {
	
	System.Action _state = null;
	
	/// <summary>
	/// 内部タイマー.
	/// </summary>
	float time;
	
	/// <summary>
	/// 地面に対していくつ浮いているか.
	/// </summary>
	public float addPosY = 0.2F;
	
	/// <summary>
	/// 上下の揺れ幅.
	/// </summary>
	public float mulWight = 0.1F;
	
	/// <summary>
	/// 基準値.
	/// </summary>
	float baseY;
	
	/// <summary>
	/// 回転スピード.
	/// </summary>
	public float rotSpeed = -3.0f;
	
	Vector3 rotY = new Vector3(0.0f, 1.0f, 0.0f);
	Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
	Vector3 scl = new Vector3(0.0f, 0.0f, 0.0f);
	
	/// <summary>
	/// 降り注ぎ時の回転加速度値.
	/// </summary>
	float rotAccel;
	
	int phase;
	
	GameObject effect;
	
	// Use this for initialization
	void Start () {
		this._state = StateStartInitialize;
	}
	
	// Update is called once per frame
	void Update () {
		if( null != _state ) {
			_state();
		}
	}
	
	void StateStartInitialize(){
		this.phase = 0;
		this.time = 0.0F;
		this.rotAccel = 30.0F;
		
		this.baseY = this.transform.localPosition.y;
		
		// Integer Random.Range excludes the max, so the starting yaw is 0 to 149 degrees.
		this.gameObject.transform.Rotate(new Vector3(0, UnityEngine.Random.Range(0, 150), 0));
		
		this.effect = Toolbox.ObjectManager.CreateObject("e0330", this.transform.localPosition, Quaternion.identity) as GameObject;
		
		this._state = StateStartUpdate;
		StateStartUpdate();
	}
	void StateStartUpdate(){
		this.time += Time.deltaTime;
		float hoge = 0.0F;
		switch(this.phase){
		case 0:
			// Each phase eases from the current scale toward its target over its slice of the
			// first second: 1.5 until 0.5 s, 0.8 until 0.7 s, 1.4 until 0.85 s, then 1.0 until 1.0
			// s.
			hoge = Mathf.Lerp(this.transform.localScale.x, 1.5F, this.time / 0.5F);
			this.scl.Set(hoge, hoge, hoge);
			if(0.5F <= this.time){
				this.phase ++;
			}
			break;
		case 1:
			hoge = Mathf.Lerp(this.transform.localScale.x, 0.8F, (this.time - 0.5F) / 0.2F);
			this.scl.Set(hoge, hoge, hoge);
			if(0.7F <= this.time){
				this.phase ++;
			}
			break;
		case 2:
			hoge = Mathf.Lerp(this.transform.localScale.x, 1.4F, (this.time - 0.7F) / 0.15F);
			this.scl.Set(hoge, hoge, hoge);
			if(0.85F <= this.time){
				this.phase ++;
			}
			break;
		case 3:
			hoge = Mathf.Lerp(this.transform.localScale.x, 1.0F, (this.time - 0.85F) / 0.15F);
			this.scl.Set(hoge, hoge, hoge);
			if(1.0F <= this.time){
				this.phase ++;
			}
			break;
		}
		
		// The spin falls from 30 to 3 degrees over the first second and is applied once per frame,
		// not scaled by deltaTime.
		this.rotAccel = Mathf.Lerp(30.0F, 3.0F, this.time / 1.0F);
		this.gameObject.transform.Rotate(this.rotY * -this.rotAccel);
		
		this.gameObject.transform.localScale = this.scl;
		// During the pop-in the height stays fixed at baseY + addPosY, where baseY is the height
		// captured on the first Update.
		this.gameObject.transform.localPosition = new Vector3(this.transform.localPosition.x, this.baseY + this.addPosY, this.transform.localPosition.z);
		
		if(1.0 <= this.time){
			DestroyObject(this.effect);
			this._state = StateInitialize;
		}
	}
	void StateInitialize(){
		this.gameObject.transform.localScale = Vector3.one;
		this.time = 0.0F;
		this._state = StateWaiting;
		StateWaiting();
	}
	void StateWaiting(){
		this.time += Time.deltaTime;
		// Keeps time bounded. The bob height is sin(time) * mulWight, so with the default mulWight
		// it reaches at most 0.1 above or below the hover height.
		if (time >= 360.0F) {
			time -= 360.0F;
		}
		this.pos = this.gameObject.transform.localPosition;
		this.pos.y = this.baseY + this.addPosY + Mathf.Sin(this.time) * this.mulWight;
		this.gameObject.transform.Rotate(this.rotY * this.rotSpeed);
		this.gameObject.transform.localPosition = this.pos;
	}
}
