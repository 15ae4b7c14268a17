using UnityEngine;

// 射撃系攻撃の構造体.

public class FriendFireBean {
	/** プレイヤー.*/
	private GameObject player;

	/** レイの向き.*/
	private Vector3d forward;

	/** 射撃の速度.*/
	private double speed;

	/// <summary>
	/// All three values are fixed at construction; there are no setters.
	/// </summary>
	public FriendFireBean(GameObject player, Vector3d forward, double speed) {
		this.player = player;
		this.forward = forward;
		this.speed = speed;
	}
	/// <summary>
	/// レイの向き.
	/// </summary>
	/// <value>The forward vector.</value>
	public Vector3d Forward { get { return forward; } }

	/// <summary>
	/// 射撃の速度.
	/// </summary>
	/// <value>The speed.</value>
	public double Speed { get { return speed; } }

	/** プレイヤー.*/
	public GameObject Player { get { return player; } }
}
