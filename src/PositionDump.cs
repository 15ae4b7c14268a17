/*
 * Logs the name, ground-plane position and Euler rotation of every player and enemy model through
 * a single shared instance.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 全員の位置を吐き出す
/// </summary>
public class PositionDump
{
	#region Fields
	private Logger logger;
	#endregion
	#region Contractors and Destructor
	/// <summary>
	/// コンストラクタ
	/// </summary>
	private PositionDump()
	{
        logger = new Logger("PositionDump");
	}
	#endregion
	#region Instance
	/// <summary>
	/// PositionDumpインスタンスの取得
	/// </summary>
	/// <returns>
	/// The <see cref="PositionDump"/>
	/// </returns>
	private static PositionDump instance = new PositionDump();
	/// <summary>
	/// The instance is created by the static field initializer and the constructor is private, so
	/// every caller gets the same object and logger.
	/// </summary>
	public static PositionDump GetInstance()
	{
		return instance;
	}
	#endregion
	#region Main


    /// <summary>
    /// 味方敵の位置と向きを出力
    /// </summary>
	public void DumpAllPosition() 
	{
		logger.Log("========================================");
		logger.Log(" >>>味方の場所");
		// Players are written first, then enemies. Each line prints x and z from the Body
		// transform, with a literal 0.0 in place of y.
		List<CharacterModelBean> playerList = UserModelManager.GetInstance().GetPlayerModelList();
		foreach (CharacterModelBean bean in playerList) 
		{
			logger.Log("  name:" + bean.Body.name +
				" position:(" + bean.Body.transform.position.x + ", 0.0, " + bean.Body.transform.position.z +
				") rotation:(" + bean.Body.transform.eulerAngles.x + ", " + bean.Body.transform.eulerAngles.y + ", " + bean.Body.transform.eulerAngles.z +
			")");
		}

		logger.Log(" >>>敵の場所");
		// Enemies are listed in the dictionary's enumeration order, which Dictionary does not
		// define.
		Dictionary<string, EnemyModelBean> enemyList = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
		foreach (KeyValuePair<string, EnemyModelBean> pair in enemyList) 
		{
			logger.Log("  name:" + pair.Value.Body.name +
			           " position:(" + pair.Value.Body.transform.position.x + ", 0.0, " + pair.Value.Body.transform.position.z +
			           ") rotation:(" + pair.Value.Body.transform.eulerAngles.x + ", " + pair.Value.Body.transform.eulerAngles.y + ", " + pair.Value.Body.transform.eulerAngles.z +
			")");
		}

		logger.Log("========================================");
	}

	public string OutVector(Vector3 vec)
	{
		// Writes a literal 0 for y whatever vec.y holds, giving the same x-z form as the dump
		// lines.
		return "(" + vec.x + ", 0, " + vec.z + ")";
	}
	#endregion
}
