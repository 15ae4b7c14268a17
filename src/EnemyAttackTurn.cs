using System;
using System.Collections.Generic;

/// <summary>
/// 敵攻撃に関する情報を保持するクラス
/// </summary>
public class EnemyAttackTurn
{
	/// <summary>Turn消費数の初期値</summary>
	private const int SPEND_TURN_INIT_NUM = 1;

	/// <summary>攻撃Turn情報リスト(攻撃ID)</summary>
	EnemyAttackID[] attackIdList;
	/// <summary>攻撃Turn情報リスト(攻撃力)</summary>
	int[] attackPowerList;
	/// <summary>攻撃Turn情報リスト(攻撃Turn)</summary>
	int[] attackTurnList;
	/// <summary>現在の消費Turn</summary>
	int[] spendTurnList;
	/// <summary>影響を受けるウォール取得までのTurn数</summary>
	int[] damageWallTurnList;
	/// <summary>影響を受けるウォールの方向</summary>
	DamageWallDir[] damageWallDirectionList;
	/// <summary>現在の攻撃</summary>
	int index;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="id">攻撃ID</param>
	/// <param name="power">攻撃力</param>
	/// <param name="turn">攻撃Turn</param>
	/// <param name="wallTurn">影響を受けるウォール取得までのTurn数</param>
	/// <param name="wallDir">影響を受けるウォールの方向</param>
	public EnemyAttackTurn(EnemyAttackID[] id, int[] power, int[] turn, int[] wallTurn, DamageWallDir[] wallDir)
	{
		// Slots whose id is none are dropped, and their power and turn entries go with them, so
		// the three lists stay aligned. power and turn must be at least as long as id. Example:
		// ids {A, none, B} become {A, B}.
		List<EnemyAttackID>	idCheckList		= new List<EnemyAttackID>();
		List<int>			powerCheckList	= new List<int>();
		List<int>			turnCheckList	= new List<int>();
		for (int i = 0; i < id.Length; ++i)
		{
			if (id[i] != EnemyAttackID.none)
			{
				idCheckList.Add(id[i]);
				powerCheckList.Add(power[i]);
				turnCheckList.Add(turn[i]);
			}
		}

		List<int>			wallTurnCheckList	= new List<int>();
		List<DamageWallDir>	wallDirCheckList	= new List<DamageWallDir>();
		// Wall entries whose attack slot is none are dropped too, so their positions keep lining
		// up with the attack lists. wallTurn must be at least as long as wallDir.
		for (int i = 0; i < wallDir.Length; ++i)
		{
			if (i < id.Length && id[i] == EnemyAttackID.none)
			{
				continue;
			}
			wallTurnCheckList.Add(wallTurn[i]);
			wallDirCheckList.Add(wallDir[i]);
		}

		attackIdList = idCheckList.ToArray();
		attackPowerList = powerCheckList.ToArray();
		attackTurnList = turnCheckList.ToArray();
		damageWallTurnList = wallTurnCheckList.ToArray();
		damageWallDirectionList = wallDirCheckList.ToArray();
		// Each counter starts at 1, which means the first turn of an attack counts as already
		// spent.
		spendTurnList = new int[attackIdList.Length];
		for (int i = 0; i < spendTurnList.Length; ++i)
		{
			spendTurnList[i] = SPEND_TURN_INIT_NUM;
		}

		index = 0;
	}

	/// <summary>
	/// 攻撃ID
	/// </summary>
	public EnemyAttackID[] AttackIdList
	{
		get { return this.attackIdList; }
		set { this.attackIdList = value; }
	}
	/// <summary>
	/// 攻撃力
	/// </summary>
	public int[] AttackPowerList
	{
		get { return this.attackPowerList; }
		set { this.attackPowerList = value; }
	}
	/// <summary>
	/// 攻撃Turn
	/// </summary>
	public int[] AttackTurnList
	{
		get { return this.attackTurnList; }
		set { this.attackTurnList = value; }
	}
	/// <summary>
	/// 現在の消費Turn
	/// </summary>
	public int[] SpendTurnList
	{
		get { return this.spendTurnList; }
		set { this.spendTurnList = value; }
	}
	/// <summary>
	/// インデックス
	/// </summary>
	public int  Index
	{
		get { return this.index; }
		set { this.index = value; }
	}
	/// <summary>
	/// 影響を受けるウォール取得までのTurn数
	/// </summary>
	public int[] DamageWallTurnList
	{
		get { return this.damageWallTurnList; }
		set { this.damageWallTurnList = value; }
	}
	/// <summary>
	/// 影響を受けるウォールの方向
	/// </summary>
	public DamageWallDir[] DamageWallDirectionList
	{
		get { return this.damageWallDirectionList; }
		set { this.damageWallDirectionList = value; }
	}

	/// <summary>
	/// 攻撃番目か取得
	/// </summary>
	/// <returns>合っている場合はTrue、それ以外はFalse</returns>
	public bool IsAttackTurn()
	{
		// With zero attacks left after filtering, this and every GetCurrent call throw
		// IndexOutOfRange.
		return this.spendTurnList[this.index] == this.attackTurnList[this.index];
	}

	/// <summary>
	/// 現在の攻撃IDを取得
	/// </summary>
	/// <returns>攻撃ID</returns>
	public EnemyAttackID GetCurrentAttackId()
	{
		return this.attackIdList[this.index];
	}

	/// <summary>
	/// 現在の攻撃力を取得
	/// </summary>
	/// <returns>攻撃力</returns>
	public int  GetCurrentAttackPower()
	{
		return this.attackPowerList[this.index];
	}

	/// <summary>
	/// 現在の攻撃Turnを取得
	/// </summary>
	/// <returns>攻撃Turn</returns>
	public int GetCurrentAttackTurn()
	{
		return this.attackTurnList[this.index];
	}

	/// <summary>
	/// 現在の消費Turnを取得
	/// </summary>
	/// <returns>現在の消費Turn</returns>
	public int GetCurrentSpendTurn()
	{
		return this.spendTurnList[this.index];
	}

	/// <summary>
	/// 現在の影響を受けるウォール取得Turnを取得
	/// </summary>
	/// <returns>影響を受けるウォール取得Turn</returns>
	public int GetCurrentDamageWallTurn()
	{
		// Uses the attack index to read the wall lists, so it throws if they are shorter than the
		// attack list.
		return this.damageWallTurnList[this.index];
	}

	/// <summary>
	/// 現在の影響を受けるウォールの方向を取得
	/// </summary>
	/// <returns>影響を受けるウォールの方向</returns>
	public int GetCurrentDamageWallDirection()
	{
		return (int)this.damageWallDirectionList[this.index];
	}

	/// <summary>
	/// 攻撃のTurn経過
	/// </summary>
	public void SpendTurn()
	{
		this.spendTurnList[this.index]++;
		// The counter runs from 1 up to attackTurn and then wraps. Example: with attackTurn 3 and
		// counts 1, 2, 3, the next call resets the count to 1 and moves to the next attack.
		if (this.spendTurnList[this.index] > this.attackTurnList[this.index])
		{
			//経過Turn数を初期化
			this.spendTurnList[this.index] = 1;

			//攻撃情報切り替え
			this.index++;
			// Wraps back to the first attack after the last one, so the attacks repeat in a cycle.
			if (this.index + 1 > this.attackIdList.Length)
			{
				this.index = 0;
			}
		}
	}

	/// <summary>
	/// 経過したTurn数を初期化
	/// </summary>
	public void ResetTurn()
	{
		this.spendTurnList[this.index] = SPEND_TURN_INIT_NUM;
	}
	
	/// <summary>
	/// 敵の攻撃Turnを調整する
	/// </summary>
	/// <param name='subNum'>
	/// 減算する数値
	/// </param>
	public void ReverseEnemyTurn(int subNum)
	{
		// Negative input is treated as zero so this method can only delay an attack. The counter
		// can still fall to zero or below, which adds that many turns before the attack.
		if (subNum < 0) subNum = 0;
		this.spendTurnList[this.index] -= subNum;
	}
}
