/*
 * A stack of one part kind. Name and rank are copied from the parts table at construction.
 * Evolving needs a positive evolve target and at least EvolvePartsNum held, so holding 3 of 3
 * qualifies.
 */
using static Mirabex.Data;

namespace User
{
	public class PartsItem
	{
		public PartsItem (PartsId id, int num)
		{
			Id = id;
			Num = num;
			
			PartsParamUnit unit = Static.PartsParam.DataList [id];
			Name = unit.Name;
			Rank = unit.Rank;
		}
		public PartsId Id { get; set; }
		public int Num { get; set; }
		public string Name { get; set; }
		public PartsItemRank Rank { get; set; }

		public bool IsCanEvolve ()
		{
			if (0 < Static.PartsParam.DataList [Id].GetEvolvePartsId ()
				&& Static.PartsParam.DataList [Id].EvolvePartsNum <= Num) {
				return true;
			}

			return false;
		}
	}
}
