/*
 * Holds one damage event as five plain integer values: an owner number, max HP, the damage taken,
 * and HP before and after. Nothing is computed here.
 */
using UnityEngine;

//ダメージ测定用のクラス.
public class DamageBean {
	/// <summary>
	/// 最大HP.
	/// </summary>
	private int maxHp;

	/// <summary>
	/// 今回受けた、ダメージ.
	/// </summary>
	private int damage;

	/// <summary>
	/// 自分の番号.
	/// </summary>
	private int no;

	/// <summary>
	/// ダメージ受ける前のエネミーのHP.
	/// </summary>
	private int prevHp;

	/// <summary>
	/// 現在のエネミーのHP.
	/// </summary>
	private int currentHp;

	/// <summary>
	/// Each value is stored exactly as passed. Nothing ties currentHp to prevHp minus damage, so
	/// the caller must supply consistent numbers, in this order.
	/// </summary>
	public DamageBean(int no, int maxHp, int damage, int prevHp, int currentHp) {
		this.no = no;
		this.maxHp = maxHp;
		this.damage = damage;
		this.prevHp = prevHp;
		this.currentHp = currentHp;
	}

	public int No { get { return no; } set { no = value; } }
	public int Damage { get { return damage; } set { damage = value; } }
	public int MaxHp { get { return maxHp; } set { maxHp = value; } }
	public int PrevHp { get { return prevHp; } set { prevHp = value; } }
	public int CurrentHp { get { return currentHp; } set { currentHp = value; } }
}
