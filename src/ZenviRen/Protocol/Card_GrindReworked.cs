/*
 * Grinds a reworked card's copies into particles; unlike Card_GrindMaxLevel, the request names
 * only the card and takes no count.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Card_GrindReworked
	{
		/// <summary>
		/// The reworked card whose copies are ground into particles.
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
		/// The reply holds only the patch of the user's data, asserted non-null.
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
