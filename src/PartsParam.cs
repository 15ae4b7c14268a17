/*
 * Holds part definitions indexed two ways, by enum ID and by string ID, and gives each part a
 * two-digit image number plus its evolution target and count.
 */
using System.Collections.Generic;
using UnityEngine;
using static Mirabex.Data;

public class PartsParam
{

	public PartsParam()
	{
		this.DataList = new Dictionary<PartsId, PartsParamUnit>();
		this.DataListStr = new Dictionary<string, PartsParamUnit>();
	}

	public Dictionary<PartsId, PartsParamUnit> DataList{ get; set; }

	public Dictionary<string, PartsParamUnit> DataListStr{ get; set; }
}

public class PartsParamUnit
{
	public PartsParamUnit()
	{

	}

	public PartsId Id{ get; set; }
	public string IdStr{ get; set; }
	public string Name{ get; set; }
	public AttributeId AttributeId{ get; set; }
	public PartsItemRank Rank{ get; set; }
	public string Material{ get; set; }
	public int MaterialNum { get; set; }
	public PartsId EvolvePartsId{ get; set; }
	public int EvolvePartsNum { get; set; }

	/// <summary>
	/// ID1 to ID3 keep 1 to 3, ID4 through ID13 run backwards from 13 down to 4, ID14 keeps 14, and
	/// any other ID falls back to 1.
	/// </summary>
	private int GetPicIdInt()
	{
		switch (this.Id)
		{
		case PartsId.ID1:
			return 1;
		case PartsId.ID2:
			return 2;
		case PartsId.ID3:
			return 3;
		case PartsId.ID4:
			return 13;
		case PartsId.ID5:
			return 12;
		case PartsId.ID6:
			return 11;
		case PartsId.ID7:
			return 10;
		case PartsId.ID8:
			return 9;
		case PartsId.ID9:
			return 8;
		case PartsId.ID10:
			return 7;
		case PartsId.ID11:
			return 6;
		case PartsId.ID12:
			return 5;
		case PartsId.ID13:
			return 4;
		case PartsId.ID14:
			return 14;
		default:
			return 1;
		}
	}

	public string GetPicId()
	{
		int picidint = GetPicIdInt();

		// Pads to two digits: 4 becomes "04", 14 stays "14".
		return picidint.ToString("00");
	}

	public PartsId GetEvolvePartsId()
	{
		return this.EvolvePartsId;
	}

	public int GetEvolvePartsNum()
	{
		return this.EvolvePartsNum;
	}
}
