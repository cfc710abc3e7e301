/*
 * Reports the cards the user has now seen, and gets back the patch of the user's data. The list
 * and the patch are both asserted non-null, though the list may be empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Card_AddSeen
	{
		/// <summary>
		/// The cards the user has now seen.
		/// </summary>
		public class Arg : IJsonMessage
		{
			public List<CardName> cardNames;
			public Arg(List<CardName> cardNames)
			{
				this.cardNames = cardNames;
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
