using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class Testing_ConsumeMoney
	{
		/// <summary>
		/// The money type (MoneyType name) and the amount taken, the free part first.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public string moneyType;
			public int amount;
			public Arg(string moneyType, int amount)
			{
				this.moneyType = moneyType;
				this.amount = amount;
				Assert.IsNotNull(moneyType, "must not be null: moneyType string");
			}
		}

		/// <summary>
		/// The user's money as it is after the call.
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
