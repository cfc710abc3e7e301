/*
 * Testing call that gives the user each listed card, count copies of each, and returns a user data
 * patch. Only the list reference is asserted, so null entries, duplicates or a zero count are not
 * screened here.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class TestingCard_AddMany
	{
		/// <summary>
		/// The cards to give, count of each.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<CardName> cardNames;
			public int count;
			public Arg(List<CardName> cardNames, int count)
			{
				this.cardNames = cardNames;
				this.count = count;
				Assert.IsNotNull(cardNames, "must not be null: cardNames List<CardName>");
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
