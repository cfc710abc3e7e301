/*
 * Holds one special mission chapter: its number, two mission ID strings and a difficulty string,
 * each stored as the constructor receives it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class SpecialMissionChapterData
	{
		public int ChapterNumber;
		/// <summary>
		/// Pairs with MissionIdTo; neither ID is checked or parsed here.
		/// </summary>
		public string MissionIdFrom;
		/// <summary>
		/// 次物語の物語ID
		/// </summary>
		public string MissionIdTo;
		/// <summary>
		/// ミッションのDifficulty
		/// </summary>
		public string Difficulty;
		public SpecialMissionChapterData(int ChapterNumber, string MissionIdFrom, string MissionIdTo, string Difficulty)
		{
			this.ChapterNumber = ChapterNumber;
			this.MissionIdFrom = MissionIdFrom;
			this.MissionIdTo = MissionIdTo;
			this.Difficulty = Difficulty;
		}
	}
}
