/*
 * Moves a dropped reward item through a queue of motion states and reports when the queue is done.
 * A subclass calls Initialize, adds states in play order with AddMoveType, then calls MoveStart.
 * Each Update runs the current state's handler, and a handler that finishes calls NextState, most
 * of them after Reset. Reaching End, which has no handler, or running past the list stops all
 * motion, and IsEnd reports it. Reset reloads the tuning values from Toolbox.ItemRewardManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemMoveBase : MonoBehaviour
{
	/// <summary>
	/// アイテム移動行動
	/// </summary>
	public enum ItemMoveState
	{
		Bound,			// バウンド
		Jump,			// 飛び跳ね
		LongJump,		// 滑走
		GetAnimation,	// 宝箱用アニメーション
		GetIn,			// 取得アニメーション
		FlashEnd,		// 点滅
		Wait,			// 待機
		End,			// 終了
	}
	
	private List<ItemMoveState> stateList;			//サポートする行動リスト(１アイテム)
	private int stateCounter;
	/// <summary>
	/// Handler of the current state; null means no motion is left.
	/// </summary>
	private Action funcState;
	
	//バウンド
	private float speed;
	private float speedMax;
	private float speedSub;
	private int boundCount;
	private int boundMax;
	private float boundHeightRate;
	private float speedZ;
	private float speedZSub;
	private Vector3 distance;//方向はこれを使用.
	//飛び跳ね
	private float jump;
	private float jumpSub;
	private Vector3 jumpRot;//左右にブレルようにする
	//滑走
	private float longJump;//y.
	private float longJumpSub;
	private float longJumpWait;
	private float longJumpRotMin;
	private float longJumpRotMax;
	private float longJumpRot;
	//取得アニメーション
	private int phase;//各行動の中で区切りたい時
	/// <summary>
	/// Ground height for the landing checks in the bounce, jump and long jump states. StateGetIn
	/// overwrites it with the point where collection starts.
	/// </summary>
	private Vector3 prevPoint;//戻り地点
	//取得までの動き
	private Vector3 getPoint;
	private float getRotMin;
	private float getRotMax;
	private float getRot;
	private float time;
	private float timeMax;
	//全部に必要なもの
	private int itemNum;//これで初期位置をずらします
	/// <summary>
	/// At full frame rate deltaTime is 1/frameRate, so each decrement equals its Sub value per
	/// frame. At half rate it is twice that per frame, which keeps the slowdown per second the
	/// same.
	/// </summary>
	private float frameRate;

	private Renderer[] renderers;//点滅用
	private int flushCount;//何回点滅させるか
	
	private Dictionary<ItemMoveState, Action> phaseList;	//フェイズリスト
	private string id = string.Empty;
	private bool waitFlag = true;

	public Vector3 Distance
	{
		set { distance = value; }
	}

	public int ItemNumber
	{
		set { itemNum = value; }
	}

	public bool IsItemDrop
	{
		// Only StateGetAnimation raises phase to 2, after its 0.6 second wait, and Reset sets it
		// back to 0 when that state ends. So this is true only during that state's last stage.
		get { return phase >= 2; }
	}

	public string Id
	{
		get { return id; }
		set { id = value; }
	}

	void OnDestory()
	{
	}

	public void Initialize()
	{
		stateCounter = 0;
		prevPoint = transform.localPosition;
		// ItemNumber must be set before this runs, because Reset computes the launch direction
		// from it.
		Reset();
		funcState = null;
		stateList = new List<ItemMoveState>();

		//行動リストを作成
		phaseList = new Dictionary<ItemMoveState, Action>();
		phaseList.Add(ItemMoveState.Bound, StateBound);
		phaseList.Add(ItemMoveState.Jump, StateJump);
		phaseList.Add(ItemMoveState.LongJump, StateLongJump);
		phaseList.Add(ItemMoveState.GetAnimation, StateGetAnimation);
		phaseList.Add(ItemMoveState.GetIn, StateGetIn);
		phaseList.Add(ItemMoveState.FlashEnd, StateFlashEnd);
		phaseList.Add(ItemMoveState.Wait, Wait);
		// End has no handler, so when NextState lands on it funcState becomes null, the same as
		// running off the list.
		phaseList.Add(ItemMoveState.End, null);

		renderers = gameObject.GetComponentsInChildren<Renderer>();
		frameRate = Toolbox.BootSystem.MaxFramerate;
	}

	public void MoveStart()
	{
		DebugUtility.Assert(stateList != null);
		DebugUtility.Assert(phaseList != null);
		// At least one state must already be added.
		DebugUtility.Assert(stateCounter < stateList.Count);

		funcState = phaseList[stateList[stateCounter]];
	}

	private void Reset()
	{
		speedMax = Toolbox.ItemRewardManager.speedMax;
		speed = speedMax;
		speedSub = Toolbox.ItemRewardManager.speedSub;
		boundCount = Toolbox.ItemRewardManager.boundCount;
		// Random.Range with ints excludes the upper value, so boundMax falls from boundMin to one
		// less than ItemRewardManager.boundMax.
		boundMax = UnityEngine.Random.Range(Toolbox.ItemRewardManager.boundMin, Toolbox.ItemRewardManager.boundMax);
		boundHeightRate = Toolbox.ItemRewardManager.boundHeightRate;
		speedZ = Toolbox.ItemRewardManager.speedZ;
		speedZSub = Toolbox.ItemRewardManager.speedZSub;
		// Spreads items by index around the Y axis, starting from Vector3.left. For example, with
		// rotDegree 90, item 0 heads along -x and item 1 along +z.
		distance = Quaternion.Euler(0f, itemNum * Toolbox.ItemRewardManager.rotDegree, 0f) * Vector3.left;
		jump = Toolbox.ItemRewardManager.jump;
		jumpSub = Toolbox.ItemRewardManager.jumpSub;
		jumpRot = new Vector3(0f, 2f, 0f);
		longJump = Toolbox.ItemRewardManager.longJump;
		longJumpSub = Toolbox.ItemRewardManager.longJumpSub;
		longJumpWait = Toolbox.ItemRewardManager.longJumpWait;
		longJumpRotMin = 5f;
		longJumpRotMax = 30f;
		longJumpRot = longJumpRotMax;
		flushCount = Toolbox.ItemRewardManager.flushCount;
		phase = 0;
		time = 0f;
		timeMax = 1f;
		getPoint = Toolbox.ItemRewardManager.movePoint;
		getRotMin = 10f;
		getRotMax = 30f;
		getRot = longJumpRotMin;
	}

	public void AddMoveType(ItemMoveState type)
	{
		stateList.Add(type);
	}

	private void NextState()
	{
		stateCounter++;
		
		if(stateCounter >= stateList.Count)
			funcState = null;
		else
			funcState = phaseList[stateList[stateCounter]];
	}

	/// <summary>
	/// Fliashの終了を感知
	/// </summary>
	public bool IsFlushEnd()
	{
		// True while the flash state is running, not after it finishes.
		return funcState == StateFlashEnd;
	}
	
	/// <summary>
	/// 移動終了感知
	/// </summary>
	public bool IsEnd()
	{
		return funcState == null;
	}
	
	public virtual void Update()
	{
		if(funcState != null)
		{
			funcState();
		}
	}
	
	private void StateBound()
	{
		transform.localPosition += new Vector3(distance.x * speedZ, speed, distance.z * speedZ) * Time.deltaTime;
		// Vertical speed drops a little each frame until the item falls back to ground height.
		speed -= speedSub * frameRate * Time.deltaTime;//徐々に減速する
		speedZ -= speedZSub * frameRate * Time.deltaTime;//徐々に減速する

		if(speedZ < 0f)
			speedZ = 0f;
		
		// Reverses horizontal direction when the item leaves the -2..2 x range or the -3.5..3.5 z
		// range, which keeps it inside that area.
		if(transform.localPosition.x < -2f || 2f < transform.localPosition.x)
			distance.x = -distance.x;
		
		if(transform.localPosition.z < -3.5f || 3.5f < transform.localPosition.z)
			distance.z = -distance.z;
		
		//もし高さで考えるなら毎回どこから上に行こうとしたか把握する必要あり
		if(transform.localPosition.y <= prevPoint.y)
		{
			// Landing snaps the item to ground height and makes the next bounce lower. With
			// boundHeightRate 0.5, a launch speed of 8 becomes 4, then 2.
			transform.localPosition = new Vector3(transform.localPosition.x, prevPoint.y, transform.localPosition.z);
			speedMax = speedMax * boundHeightRate;
			speed = speedMax;
			
			boundCount++;
			
			if(boundCount >= boundMax)
			{
				// Reset also restores boundCount and the launch speeds, so the next state starts
				// from the configured values.
				Reset();
				//去る
				NextState();
			}
		}
	}
	
	private void StateJump()
	{
		transform.localPosition += new Vector3(0f, jump, 0f) * Time.deltaTime;
		jump -= jumpSub * frameRate * Time.deltaTime;
		// Turns a fixed 2 degrees about Y per frame, independent of deltaTime.
		transform.Rotate(jumpRot);
		
		if(transform.localPosition.y <= prevPoint.y)
		{
			Reset();
			//去る
			NextState();
		}
	}
	
	private void StateLongJump()
	{
		switch(phase)
		{
		//垂直に飛ぶ
		case 0:
		default:
			transform.localPosition += new Vector3(0f, longJump, 0f) * Time.deltaTime;
			longJump -= longJumpSub * frameRate * Time.deltaTime;
			time += Time.deltaTime;
			time = Mathf.Clamp(time, 0f, 1f);
			// Spin slows from 30 to 5 degrees per frame over the first second. Because time is
			// clamped, it then stays at 5.
			longJumpRot = Mathf.Lerp(longJumpRotMax, longJumpRotMin, time);
			transform.Rotate(new Vector3(0f, longJumpRot, 0f));
			
			if(transform.localPosition.y <= prevPoint.y)
				phase++;
			break;
		//次の打ち上がるまで待機
		case 1:
			// Keeps spinning at the clamped rate while counting down longJumpWait seconds on the
			// ground.
			longJumpWait -= Time.deltaTime;
			time += Time.deltaTime;
			time = Mathf.Clamp(time, 0f, 1f);
			longJumpRot = Mathf.Lerp(longJumpRotMax, longJumpRotMin, time);
			transform.Rotate(new Vector3(0f, longJumpRot, 0f));
			
			if(longJumpWait <= 0f)
			{
				Reset();
				//去る
				NextState();
			}
			break;
		}
	}
	
	private void StateGetAnimation()
	{
		switch(phase)
		{
		case 0:
		default:
			ItemMoveRotate itemMoveRotate = GetComponent<ItemMoveRotate>();
			if(itemMoveRotate != null)
			{
				itemMoveRotate.enabled = false;//回転を外す
			}
			Debug.LogWarning("animation.Play:m20_0002_000");
			phase++;
			break;
		case 1:
			time += Time.deltaTime;
			
			// Phase 1 waits 0.6 seconds. Phase 2 then waits for the legacy Animation component to
			// stop, and IsItemDrop is true during that wait.
			if(time >= 0.6f)
			{
				phase++;
			}
			break;
		case 2:
			if(animation.isPlaying == false)
			{
				Reset();
				//去る
				NextState();
			}
			break;
		}
	}
	
	private void StateGetIn()
	{
		// Spin rate grows from 10 to 30 degrees per frame as time goes from 0 to 1; time is still
		// 0 during phase 0.
		getRot = Mathf.Lerp(getRotMin, getRotMax, time);
		transform.Rotate(new Vector3(0f, getRot, 0f));
		
		switch(phase)
		{
		case 0:
		default:
			// Records where collection starts, so the path runs from the current spot to
			// ItemRewardManager.movePoint.
			prevPoint = transform.localPosition;
			phase++;
			break;
		case 1:
			time += Time.deltaTime;
			
			// Once time passes timeMax (1 second), the item stays at its last interpolated
			// position and the state ends.
			if(time > timeMax)
			{
				time = timeMax;
				Reset();
				//去る
				NextState();
			}
			else
			{
				// time/timeMax is the 0-to-1 progress along the path. The next line adds a
				// vertical BSpline offset and a constant 1.8 on z.
				transform.localPosition = Interpolate.SineCurve(prevPoint, getPoint, time / timeMax);
				transform.localPosition += new Vector3(0f, Interpolate.BSpline(0f, 10f, 0f, time / timeMax), 1.8f);
			}
			
			break;
		}
	}
	
	private void StateFlashEnd()
	{
		//点滅をtrueにしていく
		--flushCount;
		
		for(int i = 0; i < renderers.Length; i++)
		{
			// Toggles visibility every frame, so flushCount 20 gives 20 frames of blinking before
			// every renderer is switched off.
			renderers[i].enabled = !renderers[i].enabled;
		}
		
		//終了
		if(flushCount <= 0)
		{
			for(int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = false;
			}
			
			//去る
			NextState();
		}
	}
	
	/// <summary>
	/// 大当りして終了待ちになる
	/// </summary>
	private void Wait()
	{
		// waitFlag is never set back to true, so the treasure text is shown at most once per item.
		// The state advances in the same frame.
		if(waitFlag)
		{
			waitFlag = false;
			DropItemManager.GetInstance().SetTreasureText(id);
			NextState();
		}
	}
}
