using System.Collections.Generic;
using UnityEngine;
using static QuestMapParamUnit;

/// <summary>
/// エリアの情報.
/// </summary>
public class AreaBean {
	/** エリアID.*/
	private int id;

	/** 敵数.*/
	private int enemyNum;

	/** アイテムスポーン間隔.*/
	private int itemSpawnSpan;

	/** アイテムスポーンレート.*/
	private int itemSpawnRate;

	/** 敵リスト.*/
	private List<StageEnemyBean> enemyList;

	/// <summary>
	/// Initializes a new instance of the <see cref="AreaBean"/> class.
	/// </summary>
	/// <param name="span">Span.</param>
	/// <param name="rate">Rate.</param>
	/// <param name="list">List.</param>
	public AreaBean(int span, int rate, List<StageEnemyBean> list) {
		itemSpawnSpan = span;
		itemSpawnRate = rate;
		enemyList = list;
		// EnemyNum is taken from the list once; later changes to the list or to EnemyBeanList do
		// not update it. A null list throws here.
		enemyNum = list.Count;
	}

	public int Id { get { return id; } set { id = value; } }
	public int EnemyNum { get { return enemyNum; } set { enemyNum = value; } }
	public int ItemSpawnSpan { get { return itemSpawnSpan; } set { itemSpawnSpan = value; } }
	public int ItemSpawnRate { get { return itemSpawnRate; } set { itemSpawnRate = value; } }
	public List<StageEnemyBean> EnemyBeanList { get { return enemyList; } set { enemyList = value; } }
}
