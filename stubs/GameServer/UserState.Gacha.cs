// Stand-in for the game's application server: a user's paid stones and friend points (the free stones are OrbFree),
// spent on draws (gacha/*) and on the shop's items (userstatus/stamina_max, userstatus/box_update).
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class UserState
	{
		public int OrbPaid, FriendPoint, BoxMax;

		/// <summary>A new user's friend points, stones and box size as master.*.json's "new_user" gives them (the box: the
		/// systemparam characterbox_max unless "box_max" says less).</summary>
		public void InitGacha(Master master)
		{
			BoxMax = (int?)master.NewUser["box_max"] ?? int.Parse(SystemParam(master, "characterbox_max"));
			FriendPoint = (int?)master.NewUser["f_point"] ?? 0;
			OrbPaid = (int?)master.NewUser["orb_p"] ?? 0;
		}

		/// <summary>Spends stones, the free ones first; false (nothing spent) when the user has fewer.</summary>
		public bool SpendOrbs(int orbs)
		{
			if (OrbFree + OrbPaid < orbs) return false;
			int free = System.Math.Min(OrbFree, orbs);
			OrbFree -= free;
			OrbPaid -= orbs - free;
			return true;
		}
	}
}
