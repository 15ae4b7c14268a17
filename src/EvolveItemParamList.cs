/*
 * Evolution costs keyed by RarityId, held in a map that the constructor creates empty.
 */
using System.Collections.Generic;

public class EvolveItemParamList
{
	public EvolveItemParamList()
	{
		DataList = new Dictionary<RarityId, EvolveItemParam>();
	}

	//--------------------------------------------------
	public Dictionary<RarityId, EvolveItemParam> DataList{ get; set; }
}
