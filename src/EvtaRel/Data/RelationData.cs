/*
 * Turns four slash-separated relation strings into four lists of card names. Each token is passed
 * through EnumImpl<CardName>.FromRawValue, and its RawValue is stored.
 */
using System.Collections.Generic;
using System.Linq;
using Melvezo;

namespace EvtaRel.Data
{
	public class RelationData
	{
		public readonly List<string> Allies = new List<string>();
		public readonly List<string> Foes = new List<string>();
		public readonly List<string> Actions = new List<string>();
		public readonly List<string> Characters = new List<string>();

		public RelationData(string relationAllies, string relationFoes, string relationActions, string relationCharacters)
		{
			// An input that fails this check leaves its list empty rather than adding anything.
			if (!relationAllies.IsNullOrEmpty())
			{
				// Example: "A/B" yields two tokens, looked up and appended in the same order.
				Allies.AddRange(relationAllies.Split('/').Select(x => EnumImpl<CardName>.FromRawValue(x).RawValue));
			}

			if (!relationFoes.IsNullOrEmpty())
			{
				Foes.AddRange(relationFoes.Split('/').Select(x => EnumImpl<CardName>.FromRawValue(x).RawValue));
			}

			if (!relationActions.IsNullOrEmpty())
			{
				Actions.AddRange(relationActions.Split('/').Select(x => EnumImpl<CardName>.FromRawValue(x).RawValue));
			}

			if (!relationCharacters.IsNullOrEmpty())
			{
				Characters.AddRange(relationCharacters.Split('/').Select(x => EnumImpl<CardName>.FromRawValue(x).RawValue));
			}
		}
	}
}
