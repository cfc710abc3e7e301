/*
 * Holds the cuts of one page in insertion order and remembers which one was picked. Duel cuts are
 * built from a type and stage data, and the enumerator lets foreach walk the cuts.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using IxmeZa;
using System;
using System.Collections.Generic;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 로그라이크의 Depth
	/// 
	/// 각기 다른 임의의 이벤트가 node단위로 등록
	/// </summary>
	public class EventPage
	{
		public int Number { get; private set; }
		private List<EventCut> cutList = new List<EventCut>();
		public int Count { get { return cutList.Count; } }
		public EventCut SelectedEventCut { get { return cutList[selectedCutIndex]; } }
		private int selectedCutIndex = 0;

		public EventPage(int number)
		{
			Number = number;
		}

		public void Add(RoguelikeEventType type, RoguelikeStageData stageData)
		{
			cutList.Add(new DuelEventCut(type, stageData));
		}

		public void Add(EventCut cut)
		{
			cutList.Add(cut);
		}

		#region Enumerate
		public List<EventCut>.Enumerator GetEnumerator()
		{
			return cutList.GetEnumerator();
		}
		#endregion

		public void SelectEventNode(EventCut cut)
		{
			// IndexOf gives -1 for a cut not on this page, and SelectedEventCut then throws.
			selectedCutIndex = cutList.IndexOf(cut);
		}
	}
}
