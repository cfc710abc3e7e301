/*
 * Builds one roguelike chapter of eight pages of event cuts and walks through them by index. The
 * constructor puts a normal duel on the first page and a boss duel on the last. The seventh page
 * gets a rest and one event. Pages two to six are filled to three cuts each with duels, one
 * avoidable duel and the remaining events. SetupNextPage must be called before the first
 * GetCurrentPage, since the index starts at -1.
 */
using IxmeZa;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 난이도 단계 (Chapter)
	/// </summary>
	public class EventChapter
	{
		private const int CH_LENGTH = 8;

		List<EventPage> pageList = new List<EventPage>(EventChapter.CH_LENGTH);
		int currentPageIndex = -1;

		public EventChapter(bool isMainBoss, ShuffledDispensor<PowerUpBase> powerUpDispensor)
		{
			for (int i = 0; i < CH_LENGTH; ++i)
				pageList.Add(new EventPage(i + 1));

			ShuffledDispensor<RoguelikeStageData> duelNormalDispensor = new ShuffledDispensor<RoguelikeStageData>(RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelNormal));
			ShuffledDispensor<RoguelikeStageData> duelMinorBossDispensor = new ShuffledDispensor<RoguelikeStageData>(RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelMinorBoss));
			ShuffledDispensor<RoguelikeStageData> duelMainBossDispensor = new ShuffledDispensor<RoguelikeStageData>(RoguelikeDataRepository.GetStageDataList(RoguelikeEventType.DuelMainBoss));
			ShuffledDispensor<EventCut> eventDispensor = CreateNonDuelDispensor(powerUpDispensor);

			// 첫번째 칸
			pageList[0].Add(RoguelikeEventType.DuelNormal, duelNormalDispensor.Pop());

			// 마지막 칸
			pageList[7].Add(isMainBoss ? RoguelikeEventType.DuelMainBoss : RoguelikeEventType.DuelMinorBoss,
				isMainBoss ? duelMainBossDispensor.Pop() : duelMinorBossDispensor.Pop());

            // 보스 전용 이벤트1
            pageList[6].Add(new RestEventCut());
            pageList[6].Add(eventDispensor.Pop());

            // 2, 3, 4, 5
            for (int i = 1; i < EventChapter.CH_LENGTH - 2; ++i)
				pageList[i].Add(RoguelikeEventType.DuelNormal, duelNormalDispensor.Pop());

			// 회피 가능 듀얼
			pageList[UnityEngine.Random.Range(1, EventChapter.CH_LENGTH - 2)]
				.Add(RoguelikeEventType.DuelAvoidable, duelNormalDispensor.Pop());

			// 이벤트 분배
			while (eventDispensor.Count > 0)
			{
				int index = UnityEngine.Random.Range(1, EventChapter.CH_LENGTH - 2);
				if (pageList[index].Count >= 3)
					continue;

				pageList[index].Add(eventDispensor.Pop());
			}

			// 다시 노드 듀얼을 채움
			for (int i = 1; i < EventChapter.CH_LENGTH - 2; ++i)
			{
				// Four more normal duels fill the gaps, so the chapter pops eleven normal duel
				// stages in all.
				while (pageList[i].Count < 3)
				{
					pageList[i].Add(RoguelikeEventType.DuelNormal, duelNormalDispensor.Pop());
				}
			}
		}

		private ShuffledDispensor<EventCut> CreateNonDuelDispensor(ShuffledDispensor<PowerUpBase> powerUpDispensor)
		{
			/*
			0. 휴식 풀, 파워업 3가지 랜덤 뽑기
			1. 0번 에서 4개만 물음표 풀로 뽑는다.
			2. 1번 + 덱 재구성, 덱 재구성 = 6개!
			3. 물음표 풀에서 1개 뽑고, 2번을 배치 (2,3,4,5)
			*/

			var cutList = new List<EventCut>();
			ShuffledDispensor<EventCut> eventDispensor =
				new ShuffledDispensor<EventCut>(
					new RestEventCut(),
					// 휴식
					new PowerUpEventCut(powerUpDispensor.Pop()), new PowerUpEventCut(powerUpDispensor.Pop()),
					new PowerUpEventCut(powerUpDispensor.Pop()),
					// 파워 업
					new ReviseDeckEventCut());  // 덱 재구성

			// Four of the five pooled cuts are wrapped in UnknownEventCut, and one is left out.
			// With the two deck revisions, the returned pool holds six cuts.
			for (int i = 0; i < 4; ++i)
			{
				cutList.Add(new UnknownEventCut(eventDispensor.Pop()));
			}

			cutList.Add(new ReviseDeckEventCut());
			cutList.Add(new ReviseDeckEventCut());
			return new ShuffledDispensor<EventCut>(cutList);
		}

		public void SetupNextPage()
		{
			currentPageIndex++;
		}

		public EventPage GetCurrentPage()
		{
			return pageList[currentPageIndex];
		}

		public EventPage FindLastPage()
		{
			if (currentPageIndex <= 0)
				return null;

			return pageList[currentPageIndex - 1];
		}

		public bool IsCleared()
		{
			// True once the current page is the eighth, at index 7.
			return (currentPageIndex + 1) >= pageList.Count;
		}
	}
}
