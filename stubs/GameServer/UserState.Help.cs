// Stand-in for the game's application server: a user's purchases (none while billing stays unpaid) and the age given at
// the shop's age check.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class Payment
	{
		public DateTime Date;
		public int ShopId;
	}

	public partial class UserState
	{
		public List<Payment> Payments = new List<Payment>();
		public int PaymentAge = -1;   // not given yet
	}
}
