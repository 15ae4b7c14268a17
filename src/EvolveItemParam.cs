/*
 * Evolution cost: a required count for each PartsId plus a money amount. The parts map starts
 * empty.
 */
using System.Collections.Generic;

public class EvolveItemParam
{
	public EvolveItemParam()
	{
		PartsNumList = new Dictionary<PartsId, int>();
	}

	//--------------------------------------------------
	public Dictionary<PartsId, int> PartsNumList{ get; set; }
	public int Money{ get; set; }
}
