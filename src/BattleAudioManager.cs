/*
 * Maps each battle sound-effect enum value to an audio clip name and passes play and stop requests
 * to Toolbox.AudioManager. A singleton, created on first access, holds the name table. Initialize
 * must run on the current instance before Play, Stop or GetSeName, and after Clear the next
 * instance needs Initialize again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleAudioManager
{
	private Dictionary<string, string> battleSeList;

	private static BattleAudioManager instance;

	public static BattleAudioManager Instance
	{
		get
		{
			if(instance == null)
				instance = new BattleAudioManager();

			return instance;
		}
	}

	/// <summary>
	/// Entry i pairs with BattleSE member i, so Hit, the fifth member, gets the fifth entry and
	/// None gets the final empty entry. Adding or reordering a line here without the same change to
	/// the enum shifts every later pairing.
	/// </summary>
	private static string[] battleSeNames = new string[]
	{
		"BattleCommon_S_01",
		"BattleCommon_S_05",
		"BattleCommon_S_06",
		"BattleCommon_S_07",
		"BattleCommon_S_10",
		"BattleCommon_S_24",
		"BattleCommon_S_25",
		"BattleCommon_S_30",
		"BattleCommon_S_23",
		"BattleCommon_S_31",
		"BattleCommon_S_32",
		"BattleCommon_S_12",
		"BattleCommon_S_13",
		"BattleCommon_S_14",
		"BattleCommon_S_15",
		"BattleCommon_S_16",
		"BattleCommon_S_17",
		"BattleCommon_S_18",
		"BattleCommon_S_19",
		"BattleCommon_S_20",
		"BattleCommon_S_29",
		"BattleCommon_S_04",
		"BattleCommon_S_11",
		"BattleCommon_S_26",
		"BattleCommon_S_34",
		"BattleCommon_S_21",
		"BattleCommon_S_08",
		"BattleCommon_S_09",
		"BattleCommon_S_28",
		"BattleCommon_S_27",
		"BattleCommon_S_22",
		"BattleCommon_S_03",
		"BattleCommon_S_33",
		"BattleCommon_S_02",
		"BattleCommon_S_35",
		"BattleCommon_S_39",
		"BattleCommon_S_36",
		"BattleCommon_S_37",
		"BattleCommon_S_38",
		"BattleCommon_S_40",
		"BattleCommon_S_41",
		"BattleCommon_S_42",
		"BattleCommon_S_43",
		"BattleCommon_S_44",
		"BattleCommon_S_45",
		string.Empty, //Nothing
	};

	public enum BattleSE
	{
		Walk,//歩行音
		Wall,//壁に当たる音
		LogoCutIn,//仲間カットインのロゴ
		TurnOn,//各キャラの行動開始
		Hit,//衝撃
		KnockOut,//気絶
		BossKnockOut,//強敵撃破
		Coin,//コイン
		EnemyTurn,//敵ターン開始
		Failure,//失敗
		Restart,//やり直し
		MenchiReady,//メンチ準備
		MenchiBeam,//メンチビート
		TankaOK,//歌詠功成立
		TankaSccess,//歌詠功成功
		TankaFailure,//歌詠功失敗
		TankaChara,//歌詠功のキャラ絵
		TankaAppear,//「歌を詠みます」の表示
		SpecialAttack,//必殺技
		SpecialFailure,//必殺技失敗
		Present,//アイテム獲得演出 (キラキラピンポン
		NextText,//グロス選択
		Bound,//コイン
		BossEscape,//ボス逃げる
		StageClear,//(グロス選択音)
		EnemyAttack,//敵の攻撃
		Tensile,//プレイヤーを掴む
		TensileOut,//掴みから解放
		ItemUse,//アイテム使用
		ItemSpawn,//アイテム化
		Damage,//ダメージ(揺れ付き)
		BossEncount,//強敵エンカウント
		GameOver,//【追加】ゲームオーバー時の「戦闘不能」演出時音
		BossWalk,//【追加】強敵の初回登場歩行時
		BossAnger,//【追加】強敵の初回登場エンカウント時
		Explosion,//【追加】リヤカー爆発時
		DamageWallHit,//【追加】壁にぶつかる音
		DamageWallThrow,//【追加】掴みダメージ開始時
		DamageWallShow,//【追加】掴みダメージの壁が現れる音
		ShieldDamage,//【追加】盾持ちがダメージを受けた時
		BondsCombo1,//【追加】きずなコンボ攻撃音1
		BondsCombo2,//【追加】きずなコンボ攻撃音2
		BondsCombo3,//【追加】きずなコンボ攻撃音3
		SkillAttack1,//【追加】必殺技演出『ダメージ』大
		SkillAttack2,//【追加】必殺技演出『ダメージ』小
		None,//指定なし
	}

	public void Initialize()
	{
		battleSeList = new Dictionary<string, string>();

		// Keys are member names, built by casting each index to BattleSE. Each call makes a fresh
		// dictionary, so calling Initialize again rebuilds the table instead of throwing on
		// duplicate keys.
		for(int i = 0; i < battleSeNames.Length; ++i)
			battleSeList.Add(((BattleSE)i).ToString(), battleSeNames[i]);
	}

	public void Clear()
	{
		// The next Instance access builds a new object whose table stays null until Initialize
		// runs.
		instance = null;
		battleSeList = null;
	}

	public string GetSeName(string seName)
	{
		// Throws KeyNotFoundException for any name that is not a BattleSE member name.
		return battleSeList[seName];
	}
	
	public void Play(string seName)
	{
		Toolbox.AudioManager.Play(GetSeName(seName));
	}

	public void Stop(string seName)
	{
		Toolbox.AudioManager.Stop(GetSeName(seName));
	}

	public static void Play(BattleSE seType)
	{
		Instance.Play(seType.ToString());
	}

	public static void Stop(BattleSE seType)
	{
		Instance.Stop(seType.ToString());
	}
}
