using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Card_LevelUp
	{
		/// <summary>
		/// The card to raise by one level.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public CardName cardName;
			public Arg(CardName cardName)
			{
				this.cardName = cardName;
				Assert.IsNotNull(cardName, "must not be null: cardName CardName");
			}
		}

		/// <summary>
		/// The user's data changed by the level-up, and the user exp it gave.
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public int rewardExp;
			public Ret(DocumentPatch userPatch, int rewardExp)
			{
				this.userPatch = userPatch;
				this.rewardExp = rewardExp;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
