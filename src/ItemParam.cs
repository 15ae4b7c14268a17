/*
 * Picks one item id at random from a list of units, weighted by each unit's Rate.
 */
using System;
using UnityEngine;


/// <summary>
/// 個々のアイテムのパラメータ
/// </summary>
[Serializable]
public class ItemParam {
	public ItemParam() {
		DataList	= null;
	}

	/// <summary>
	/// アイテムリスト
	/// </summary>
	public ItemParamUnit[] DataList {
		get; set;
	}

	/// <summary>
	/// レートからランダムに１つアイテムIDを返す
	/// </summary>
	public int getItemIdByRandam() {
		if( this.DataList == null ) {
			return 0;
		}
		
		int rateMax = 0;
		foreach( ItemParamUnit data in this.DataList ) {
			rateMax += data.Rate;
		}
		
		if( rateMax == 0 ) {
			return 0;
		}
		
		// The int overload of Range excludes its upper bound, so num falls in 1..rateMax; walking
		// the list and subtracting rates selects by weight. With rates 3 and 5, rateMax is 8, and
		// num 6 passes the first unit, drops to 3 and returns the second id.
		int num = UnityEngine.Random.Range( 1, rateMax + 1 );
		foreach( ItemParamUnit data in this.DataList ) {
			if( num <= data.Rate ) {
				return data.Id;
			}
			num -= data.Rate;
		}
		
		return 0;
	}
}
