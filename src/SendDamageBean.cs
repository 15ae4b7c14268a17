using UnityEngine;

/// <summary>
/// ダメージの送信を行うためのデータ構造.
/// </summary>
/// <remarks> ダメージの送信を行うためのデータ構造です.</remarks>
public class SendDamageBean {
	/** ダメージ量.*/
	private int damage;

	/** ダメージを受けるゲームオブジェクトのハッシュコード.*/
	private int killerTarget;

	/** バトル中のダメージに応じて流すSE */
	private BattleAudioManager.BattleSE se;

	/// <summary>
	/// This overload leaves the SE at the enum's default value.
	/// </summary>
	public SendDamageBean(int damage, int killerTarget) {
		this.damage = damage;
		this.killerTarget = killerTarget;
	}

	public SendDamageBean(int damage, int killerTarget, BattleAudioManager.BattleSE se) {
		this.damage = damage;
		this.killerTarget = killerTarget;
		this.se = se;
	}

	/// <summary>
	/// ダメージ量.
	/// </summary>
	public int Damage { get { return damage; } set { damage = value; } }

	/// <summary>
	/// ダメージを受けるゲームオブジェクトのハッシュコード.
	/// </summary>
	public int KillerTarget { get { return killerTarget; } set { killerTarget = value; } }


	/// <summary>
	/// バトル中のダメージに応じて流すSE
	/// </summary>
	/// <value> バトルSE列挙型.</value>
	public BattleAudioManager.BattleSE PlaySE { get {return se; } set { se = value; } }
}
