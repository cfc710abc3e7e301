using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Account_ReceiveTenCouponItem
	{
		/// <summary>
		/// The coupon's code, as the player typed it.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string coupon;
			public Arg(string coupon)
			{
				this.coupon = coupon;
				Assert.IsNotNull(coupon, "must not be null: coupon string");
			}
		}

		/// <summary>
		/// The coupon's items, given as a delivered COUPON_REWARD mail.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
