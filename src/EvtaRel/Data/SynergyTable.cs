/*
 * Fills each synergy's list of member card names from collection sheets, then finds a synergy by
 * card name. SynergyDataTable must be set before InitializeSynergyTable runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvtaRel.Data
{
	public class SynergyTable
	{
		public SynergyTable()
		{
		}

		public JsonSheet<string, SynergyData> SynergyDataTable { get; set; }

		public void InitializeSynergyTable(JsonSheet<string, Dictionary<string, string>> collectionData, JsonSheet<string, Dictionary<string, string>> collectionMinionData)
		{
			// Only rows whose Type column is "TeamCard" are used, and each row's Name must be a
			// key in SynergyDataTable.
			var sheetList = collectionData.Values.Where(x => x["Type"] == "TeamCard");
			foreach (var sheet in sheetList)
			{
				string synergyName = sheet["Name"];
				var synergy = SynergyDataTable.Get(synergyName);
				// The list is recreated here, so running this again replaces names instead of
				// duplicating them.
				synergy.CardNameList = new List<string>();
				if (synergy.Character != null)
				{
					synergy.CardNameList.AddRange(synergy.Character.Split('/').ToList());
				}

				// The resulting order is the Character names, then the team row's names, then the
				// minion row's names.
				synergy.CardNameList.AddRange(sheet["CardNameList"].Split('/').ToList());

				if (synergy.CollectionMinion != null)
				{
					var synergyMinionSheet = collectionMinionData.Get(synergy.CollectionMinion);
					synergy.CardNameList.AddRange(synergyMinionSheet["CardNameList"].Split('/').ToList());
				}
			}
		}

		public SynergyData GetSynergyTeam(string characterName)
		{
			// Returns the first match in table enumeration order. Synergies never initialized are
			// skipped, and null comes back when none contain the name.
			foreach (var synergy in SynergyDataTable.Values)
			{
				if (synergy.CardNameList != null && synergy.CardNameList.Contains(characterName))
				{
					return synergy;
				}
			}

			return null;
		}
	}
}
