/*
 * Holds one stage row in which every field, including the stage number, the chapter and the three
 * reward columns, is a string stored as given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class StageData
	{
		public string Id;
		public string Title;
		/// <summary>
		/// The reward columns are plain strings and are not parsed into reward objects here.
		/// </summary>
		public string FirstWinReward;
		public string RepeatWinReward;
		public string LoseReward;
		public string StageNumber;
		public string Chapter;
		public StageData(string Id, string Title, string FirstWinReward, string RepeatWinReward, string LoseReward, string StageNumber, string Chapter)
		{
			this.Id = Id;
			this.Title = Title;
			this.FirstWinReward = FirstWinReward;
			this.RepeatWinReward = RepeatWinReward;
			this.LoseReward = LoseReward;
			this.StageNumber = StageNumber;
			this.Chapter = Chapter;
		}
	}
}
