using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Card_GrindMaxLevel
	{
		/// <summary>
		/// The max-level card and how many of its extra copies are ground into particles.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public CardName cardName;
			public int count;
			public Arg(CardName cardName, int count)
			{
				this.cardName = cardName;
				this.count = count;
				Assert.IsNotNull(cardName, "must not be null: cardName CardName");
			}
		}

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
