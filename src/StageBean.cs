/*
 * Holds a stage: its ID, a map ID and its ordered list of areas.
 */
using System.Collections.Generic;
using UnityEngine;
using static QuestMapParamUnit;

/// <summary>
/// 流れるルート全体の情報.
/// </summary>
public class StageBean
{
	/** ステージID.*/
	private int id;

	/** エリア数.*/
	private int areaNum;

	/** マップID.*/
	private string mapId;

	/** エリアリスト.*/
	private List<AreaBean> areaList;

	/// <summary>
	/// Leaves areaList null and areaNum 0 until the setters are used.
	/// </summary>
	public StageBean() {
	}

	public StageBean(int id, string map, List<AreaBean> list) {
		this.id = id;
		this.mapId = map;
		this.areaList = list;
		// The count is taken once here: a null list throws, and later changes to AreaList do not
		// update AreaNum.
		this.areaNum = list.Count;
	}

	public int Id { get { return id; } set { id = value; } }
	public int AreaNum { get { return areaNum; } set { areaNum = value; } }
	public string MapId { get { return mapId; } set { mapId = value; } }
	public List<AreaBean> AreaList { get { return areaList; } set { areaList = value; } }
}
