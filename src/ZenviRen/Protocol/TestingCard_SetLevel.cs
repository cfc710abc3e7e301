using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
	public class TestingCard_SetLevel
	{
		/// <summary>
		/// The user's card and the level it gets.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public CardName cardName;
			public int level;
			public Arg(CardName cardName, int level)
			{
				this.cardName = cardName;
				this.level = level;
				Assert.IsNotNull(cardName, "must not be null: cardName CardName");
			}
		}

		/// <summary>
		/// The user's cards as they are after the call.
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
