/*
 * Keeps at most one damage wall per side of the field, keyed by a direction number from 1 to 4,
 * along with the effect object that shows it. AddDamageWall replaces any wall already on that
 * side. It spawns an entry effect, removed after 2.5 seconds, and a looping effect that stays
 * until the wall expires. SpendWallTurn counts walls down each turn and ClearDamageWall removes
 * them all. Removal fades the looping effect's particles and destroys it two seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Mirabex.Data;

public class DamageWallManager : MonoBehaviour
{

	/// <summary>
	/// Holds one wall's position, remaining turns, side number and damage; Direction also serves as
	/// its dictionary key.
	/// </summary>
	public class DamageWallLifeBean{

		private Vector3d position;

		private int leftTurn;

		private int direction;

		private int damage;

		public DamageWallLifeBean(Vector3d position,int left,int direction,int damage)
		{
			this.position = position;
			leftTurn = left;
			this.direction = direction;
			this.damage = damage;
		}

		public int LeftTurn{
			get{return leftTurn;}
			set{leftTurn = value;}
		}

		public int Direction{
			get{return direction;}
			set{direction = value;}
		}

		public int Damage{
			get{return damage;}
			set{damage = value;}
		}

		public Vector3d Position{
			get{return position;}
			set{position = value;}
		}
	}

	/// <summary>
	/// Only stored and returned here; nothing in this class reads it.
	/// </summary>
	private bool hittedDamageWall = false;

	private Dictionary<int,DamageWallLifeBean> damageWallTurnDict = new Dictionary<int, DamageWallLifeBean>();

	private Dictionary<int,GameObject> damageWallGoDict = new Dictionary<int, GameObject>();

	public DamageWallManager(){}

	private static DamageWallManager instance = null;

	private void Awake()
	{
		if(instance==null){
			instance= this;
		}else{
			UnityEngine.Object.Destroy(this);
		}
	}

	public static DamageWallManager GetInstance()
	{
		return instance;
	}

	public void AddDamageWall(DamageWallLifeBean bean)
	{
		// An existing wall on the same side is dropped and its looping effect destroyed at once,
		// without the fade that SpendWallTurn uses.
		if(damageWallTurnDict.ContainsKey(bean.Direction)){
			damageWallTurnDict.Remove(bean.Direction);
		}

		if(damageWallGoDict.ContainsKey(bean.Direction)){
			UnityEngine.Object.Destroy(damageWallGoDict[bean.Direction]);
			damageWallGoDict.Remove(bean.Direction);
		}

		damageWallTurnDict.Add(bean.Direction,bean);
		string inWallID = "e0420";
		string loopWallID = "e0421";
		// Directions 2 and 4, right and left by DirectionConvert, use the other pair of effect
		// prefabs.
		if(bean.Direction % 2 == 0){
			inWallID = "e0430";
			loopWallID = "e0431";
		}
		GameObject inWall = Toolbox.ObjectManager.CreateObject(inWallID) as GameObject;
		GameObject loopWall = Toolbox.ObjectManager.CreateObject(loopWallID) as GameObject;
		inWall.transform.parent =  Container.ScreenBattle.transform;
		loopWall.transform.parent  = Container.ScreenBattle.transform;
		// Effects sit at a fixed height of 0.3 whatever the bean's y.
		Vector3d pos = new Vector3d(bean.Position.x,0.3f,bean.Position.z);
		Vector3 effectPos = (Vector3)pos;
		inWall.transform.position = (Vector3)pos;
		loopWall.transform.position = (Vector3)pos;
		damageWallGoDict.Add(bean.Direction,loopWall);

		StartCoroutine(ShowDamageWall(inWall,loopWall,effectPos));
	}

	private IEnumerator ShowDamageWall(GameObject inWall,GameObject loopWall, Vector3 pos)
	{
		yield return new WaitForSeconds(2.5f);
		UnityEngine.Object.Destroy(inWall);
	}

	/// <summary>
	/// Up 1, Right 2, Bottom 3, Left 4; any other value falls back to 1.
	/// </summary>
	private int DirectionConvert(IntersectionDirection direction)
	{
		switch(direction){
		case IntersectionDirection.Up:
			return 1;
		case IntersectionDirection.Bottom:
			return 3;
		case IntersectionDirection.Left:
			return 4;
		case IntersectionDirection.Right:
			return 2;
		}
		return 1;
	}

	/// <summary>
	/// Returns 0 when no wall is on that side.
	/// </summary>
	public int GetDamageWallDamage(IntersectionDirection direction)
	{
		foreach(KeyValuePair<int,DamageWallLifeBean> pair in damageWallTurnDict){
			if(DirectionConvert(direction) == pair.Key){
				return pair.Value.Damage;
			}
		}
		return 0;
	}

	public void SpendWallTurn()
	{
		List<int> destroyList = new List<int>();
		// A wall expires once LeftTurn drops below zero: starting from 2, it survives two calls
		// and is removed on the third. Keys are collected first because removing from a dictionary
		// while enumerating it throws.
		foreach(KeyValuePair<int,DamageWallLifeBean> pair in damageWallTurnDict){
			pair.Value.LeftTurn--;
			if(pair.Value.LeftTurn <0){
				destroyList.Add(pair.Key);
			}
		}
		foreach(int direction in destroyList){
			StartCoroutine(DestoryWall(damageWallGoDict[direction],damageWallTurnDict[direction]));
			damageWallGoDict.Remove(direction);
			damageWallTurnDict.Remove(direction);
		}
	}

	public void ClearDamageWall()
	{
		foreach(KeyValuePair<int ,GameObject> pair in damageWallGoDict){
			StartCoroutine(DestoryWall(pair.Value,damageWallTurnDict[pair.Key]));
		}
		// Fresh dictionaries are made after the loop, since the loop above enumerates the old
		// ones.
		damageWallTurnDict = new Dictionary<int, DamageWallLifeBean>();
		damageWallGoDict = new Dictionary<int, GameObject>();
	}

	public void SetHitDamageWallFlag(bool flag)
	{
		hittedDamageWall = flag;
	}

	public bool GetHitDamageWallFlag()
	{
		return hittedDamageWall;
	}

	private IEnumerator DestoryWall(GameObject wall,DamageWallLifeBean bean)
	{
		// Each direct child must carry a ParticleSystem, or GetComponent returns null and this
		// throws. A transparent white start colour makes newly emitted particles invisible before
		// the object is destroyed.
		foreach(Transform child in wall.transform) {
			ParticleSystem par = child.GetComponent<ParticleSystem>();
			par.startColor = new Color(1f,1f,1f,0f);
		}

		yield return new WaitForSeconds(2f);
		UnityEngine.Object.Destroy(wall);
	}
}
