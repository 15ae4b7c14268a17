/*
 * Moves a thrown bottle in a straight line by a fixed step each frame until it leaves the stage
 * area. It then registers a damage wall with DamageWallManager, tells the thrower it is finished
 * and destroys itself. ThrowFireBottle, or its one-frame-delayed variant, sets the direction and
 * switches the nested status from Idle to Move, and Update then runs the Move and End states. The
 * bean given to the throw is kept and read again on arrival, so it must be set before the End
 * transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireBottleController : MonoBehaviour {
	private FireBottleStatus status; // Status

	/// <summary>
	/// Stage boundary points are fetched when the component is constructed and reused for every
	/// range test in Update.
	/// </summary>
	private List<Vector3d> stageList = StageRangeManager.GetInstance().GetStagePointList();

	private Vector3d endPoint;
	private int direction;
	private Vector3d forward;
	private double perFrame = 0.05;

	private DamageWallInfoBean wallInfoBean;

	void Start(){
		status = new FireBottleStatus();
	}
	
	void Update(){
		FireBottleState state = this.status.GetCurrentStatus();
		switch (state){
		case FireBottleState.Idle:
			break;
		case FireBottleState.Move:
			Vector3d currentPosition = new Vector3d(this.transform.position);

			// The step is forward * 2 * perFrame with no Time.deltaTime, so speed depends on frame
			// rate. Because forward is the whole offset to EndPoint, each frame covers 10% of it:
			// from (0,0,0) to EndPoint (10,0,0) the bottle moves 1 unit per frame.
			Vector3d nextPosition = currentPosition + ((forward * 2) * perFrame);
			
			this.transform.position = nextPosition;

			// The flight ends only when the new position falls outside the stage range, not on
			// reaching EndPoint, yet the wall is placed at EndPoint.
			if(!PhysicsCalculator.GetInstance().InHitRange(stageList, nextPosition)){
				this.status.ChangeStatus(FireBottleState.End);
				// 効果音再生
				BattleAudioManager.Play(BattleAudioManager.BattleSE.DamageWallShow);
				// DamageWallLifeBean takes turn before direction, the reverse of the order in
				// DamageWallInfoBean's constructor.
				DamageWallManager.GetInstance().AddDamageWall(new DamageWallManager.DamageWallLifeBean(wallInfoBean.EndPoint, wallInfoBean.Turn, wallInfoBean.Direction, wallInfoBean.Damage));
				wallInfoBean.Thrower.SendMessage("FinishThrowFireBottle");
			}
			break;
		case FireBottleState.End:
			// Destruction happens on the frame after the End transition.
			Destroy(gameObject);
			break;
		}
	}
	
	/// <summary>
	/// Being private, this is reached from other objects through Unity messaging such as
	/// SendMessage; forward is the full vector from the current position to EndPoint.
	/// </summary>
	void ThrowFireBottle(DamageWallInfoBean bean){
		BattleAudioManager.Play(BattleAudioManager.BattleSE.DamageWallThrow);
		this.wallInfoBean = bean;
		this.forward = bean.EndPoint - new Vector3d(transform.position);
		status.ChangeStatus(FireBottleState.Move);
	}

	/// <summary>
	/// Waits one frame before aiming and starting the move.
	/// </summary>
	IEnumerator ThrowFireBottleProc(DamageWallInfoBean bean){
		yield return 0;

		this.forward = bean.EndPoint - new Vector3d(transform.position);
		status.ChangeStatus(FireBottleState.Move);
	}

	public void ThrowWarpOrb(DamageWallInfoBean bean){
		BattleAudioManager.Play(BattleAudioManager.BattleSE.DamageWallThrow);

		status.ChangeStatus(FireBottleState.Move);
	}

	public IEnumerator ThrowWarpOrbProc(DamageWallInfoBean bean){
		yield return 0;

		status.ChangeStatus(FireBottleState.Move);
	}


	public enum FireBottleState{
		Idle,
		Start,
		Move,
		End
	}
	
	public class FireBottleStatus{
		private FireBottleState state;
		
		public FireBottleStatus(){
			state = FireBottleState.Idle;
		}
		
		public FireBottleState GetCurrentStatus(){
			return state;
		}
		
		public void ChangeStatus(FireBottleState state){
			this.state = state;
		}
		
	}

	/// <summary>
	/// Carries the throw's data: EndPoint aims the flight, and all values are copied into the wall
	/// once the bottle leaves the stage range.
	/// </summary>
	public class DamageWallInfoBean{
		private Vector3d endPoint;
		private int direction;
		private int turn;
		private int damage;
		private GameObject thrower;

		public DamageWallInfoBean(GameObject thrower, Vector3d endPoint, int direction, int turn, int damage){
			this.endPoint = endPoint;
			this.direction = direction;
			this.turn = turn;
			this.thrower = thrower;
			this.damage = damage;
		}

		public Vector3d EndPoint{
			get{
				return this.endPoint;
			}
			set{
				this.endPoint = value;
			}
		}

		public int Direction{
			get{
				return this.direction;
			}
			set{
				this.direction = value;
			}
		}

		public int Turn{
			get{
				return this.turn;
			}
			set{
				this.turn = value;
			}
		}
		
		public GameObject Thrower{
			get{
				return this.thrower;
			}
			set{
				this.thrower = value;
			}
		}

		public int Damage{
			get{
				return this.damage;
			}
			set{
				this.damage = value;
			}
		}

	}
}
