/*
 * Exposes the user's card and seen-card tables from ServerDataModule, wraps the card RPCs (level
 * up, grind, add seen) and answers card queries sent through the message system. The injected
 * serverData backs every read. RPC wrappers report results through callbacks. Most error paths
 * only log, so the success callback is simply never invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvezo;
using SELRINOR.Network;

namespace ZenviRen
{
	class CardModule : Module
	{
		[Melvezo.Injection]
		ServerDataModule serverData;

		public List<string> RemoveNewCards = new List<string>();

		public CardModule()
		{
		}
		
		public IEnumerable<Protocol.CardRow> GetAllCards()
		{
			return serverData.User.Card.ReadAll();
		}
		public Protocol.CardRow GetCard(EvtaRel.CardName cardName)
		{
			return serverData.User.Card.ReadByKey(cardName);
		}
		public Protocol.CardRow GetCard(string cardName)
		{
			return serverData.User.Card.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(cardName));
		}

		public IEnumerable<Protocol.SeenCardRow> GetAllSeenCards()
		{
			return serverData.User.SeenCard.ReadAll();
		}
		public Protocol.SeenCardRow GetSeenCard(EvtaRel.CardName cardName)
		{
			return serverData.User.SeenCard.ReadByKey(cardName);
		}
		public Protocol.SeenCardRow GetSeenCard(string cardName)
		{
			return serverData.User.SeenCard.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(cardName));
		}

		/// <summary>
		/// A card counts as new when extra is 0 and it has not been updated since it was created
		/// (firstCreatedAt equals lastUpdatedAt).
		/// </summary>
		public bool IsNewCard(Protocol.CardRow card)
		{
			return card.extra == 0 && card.firstCreatedAt == card.lastUpdatedAt;
		}

		/// <summary>
		/// Unlike the CardRow overload, this one accepts names the user does not own and returns
		/// false for them.
		/// </summary>
		public bool IsNewCard(string cardName)
		{
			var card = GetCard(cardName);
			return card != null && card.extra == 0 && card.firstCreatedAt == card.lastUpdatedAt;
		}

		/// <summary>
		/// success receives the rewardExp of the result. On error, fail is invoked before the
		/// message is logged.
		/// </summary>
		public void LevelUp(string cardName, Action<int> success, Action fail)
		{
			RPCModule rpc = GameSystem.FindModule<RPCModule>();
			
			rpc.Card.LevelUpAsync(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(cardName),
								  result =>
								  {
									  int exp = result.rewardExp;
									  
									  success(exp);
								  },
								  error =>
								  {
									  fail();
									  
									  Trace.Error("LevelUpAsync is Failed:" + error.msg);
								  });
		}

		/// <summary>
		/// Errors are only logged, and success is not called, so the caller gets no callback on
		/// failure.
		/// </summary>
		public void GrindCard(EvtaRel.CardName cardName, Action success)
		{
			RPCModule rpc = GameSystem.FindModule<RPCModule>();
			
			rpc.Card.GrindReworkedAsync(cardName,
								  result =>
								  {
									 success();
								  },
								  error =>
								  {
									  Trace.Error("GrindReworkedAsync is Failed:" + error.msg);
								  });
		}

		public void GrindMaxLevelCard(EvtaRel.CardName cardName, int count, Action success)
		{
			RPCModule rpc = GameSystem.FindModule<RPCModule>();
			
			rpc.Card.GrindMaxLevelAsync(cardName, count,
								  result =>
								  {
									 success();
								  },
								  error =>
								  {
									  Trace.Error("GrindReworkedAsync is Failed:" + error.msg);
								  });
		}

		/// <summary>
		/// The max-level decompose popup's confirm: the copies chosen are ground, the particles
		/// shown from the grind's reward mail, and the deck editor's card refreshed.
		/// </summary>
		[Melvezo.Handler]
		void Handler(UI.SelectDecomposePopup.DecomposeCard msg)
		{
			GrindMaxLevelCard(msg.CardName, msg.Count, () =>
			{
				new UI.Modal.ModalModule.OpenMailRewardCall
				{
					RewardKey = MailTemplate.GRIND_REWARD,
					RewardDataList = MailModule.GetInstance().PopRewards(MailTemplate.GRIND_REWARD),
				}.Dispatch();
				new UI.DeckEditor.DeckEditorMessage.UpdateCard { CardName = msg.CardName.RawValue }.Dispatch();
			});
		}

		/// <summary>
		/// Returns without calling success when no user data is loaded or nothing new is left. For
		/// example, ["A","A","B"] with A already owned: Distinct gives A and B, A is filtered out,
		/// and only B is sent.
		/// </summary>
		public void AddSeenCard(List<string> cardNames, Action success = null)
		{
			if (serverData.User == null)
			{
				return;
			}
			
			var cardNameList = cardNames.Distinct().Select(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue).ToList();
			
			var newCardNameList = cardNameList.Where(x =>
			{
				// Card または SeenCard に存在しない場合に、 Add する
				return serverData.User.Card.ReadByKey(x) == null &&
				       serverData.User.SeenCard.ReadByKey(x) == null;
			}).ToList();

			if (newCardNameList.Any() == false)
			{
				return;
			}
			
			RPCModule rpc = GameSystem.FindModule<RPCModule>();

			rpc.Card.AddSeenAsync(newCardNameList,
								  result =>
								  {
									  success?.Invoke();
								  },
								  error =>
								  {
									  Trace.Error("AddSeenAsync is Failed:" + error.msg);
								  });
		}

		/// <summary>
		/// Returns false (unanswered) for a null or empty name. Otherwise it always answers with
		/// the ascending IDs of cleared stages whose repeat-win reward includes the card.
		/// </summary>
		[Melvezo.Handler]
		bool Handler(GetAcquirableStageIdList query)
		{
			if (query.CardName.IsNullOrEmpty())
			{
				return false;
			}
			
			var cardName = query.CardName;
			var acquirableStageDataTable = new Dictionary<int, Data.StageDataBase>();
			
			// True as soon as any available reward of type Card has a name equal to the card name.
			// A null reward list gives false.
			Func<string, string, bool> isCardRewardExist = (rewardName, rewardCardName) =>
			{
				var rewardDataList = Data.DB.RewardDataRepository.GetAvilableRewardList(rewardName);
			
    			if (rewardDataList != null)
    			{
    				foreach (var reward in rewardDataList)
    				{
    					if (reward.Type == ProductType.Card && reward.Name == rewardCardName)
    					{
    						return true;
    					}
    				}
    			}

				return false;
			};
			
			// Stages that are not cleared are skipped. A cleared hard special mission is also
			// skipped when its "SpecialMissionHard{chapter}" progress query succeeds and reports
			// unavailable. If Query returns false, the stage is kept. One progressQuery is reused,
			// and Progress is overwritten for each stage.
			Action<Data.StageDataBase[]> StageDataListToAcquirableStageDataList = stageDataArray =>
			{
				var progressQuery = new UnlockMessage.IsAvailableProgressQuery() { IsShowMessage = false };

				foreach (var stageData in stageDataArray)
				{
					// 未攻略のものは除外
					if (stageData is Data.CampaignStageData)
					{
						if (Data.DB.CampaignStageDataManager.GetStageClearStateFromUserDocument(stageData.ID) ==
						    StageState.NotCleared)
						{
							continue;
						}
					}
					else if (stageData is Data.SpecialMissionData)
					{
						if (Data.DB.SpecialMissionDataManager.GetStageClearStateFromUserDocument(stageData.ID) ==
						    StageState.NotCleared)
						{
							continue;
						}
						
						int chapter = Data.DB.SpecialMissionDataManager.GetChapterNumberByID(stageData.ID);
						var stageDifficulty = Data.DB.SpecialMissionDataManager.GetStageDifficultyByID(stageData.ID);
						
						if (stageDifficulty == Data.StageDifficulty.Hard)
						{
							progressQuery.Progress = $"SpecialMissionHard{chapter}";
							
							if (progressQuery.Query(null))
							{
								if (progressQuery.IsAvailable == false)
								{
									continue;
								}
							}
						}
					}
					
					if (isCardRewardExist(stageData.RepeatWinReward, cardName))
					{
						// Dictionary.Add throws on a repeated key, so campaign and special-mission
						// stage IDs must not overlap.
						acquirableStageDataTable.Add(stageData.ID, stageData);
					}
				}
			};
			
			{	// キャンペーンステージ
				var stageDataArray = Data.DB.CampaignStageDataManager.stageDataTable.Values.Cast<Data.StageDataBase>().ToArray();
				StageDataListToAcquirableStageDataList(stageDataArray);
			}
			
			{	// スペシャルミッションステージ
				var stageDataArray = Data.DB.SpecialMissionDataManager.MissionDataTable.Values.Cast<Data.StageDataBase>().ToArray();
				StageDataListToAcquirableStageDataList(stageDataArray);
			}
			
			// 報酬が見つかれば入手可能なステージの一覧は確定できる
			if (acquirableStageDataTable.Count > 0)
			{
				// Sorted ascending: keys {105, 12} become [12, 105].
				query.AcquirableStageIdList = acquirableStageDataTable.Keys.OrderBy(x=>x).ToList();
			}
			else
			{
				// An empty list rather than null, so callers can iterate the reply directly.
				query.AcquirableStageIdList = new List<int>();
			}
			
			return true;
		}

		/// <summary>
		/// For a card the user does not own, Level keeps its default of 1 and the query still
		/// counts as answered.
		/// </summary>
		[Melvezo.Handler]
		bool Handler(GetCardLevel msg)
		{
			var card = GetCard(msg.CardName);

			if (card != null)
				msg.Level = card.level;
			
			return true;
		}
		
		[Melvezo.Handler]
		bool Handler(GetNewCard msg)
		{
			return IsNewCard(msg.CardName);
		}
		
		/// <summary>
		/// Ownership means a row exists in the user's Card table.
		/// </summary>
		[Melvezo.Handler]
		bool Handler(IsMyCard msg)
		{
			var card = GetCard(msg.CardName);

			return card != null;
		}
		
		public class GetAcquirableStageIdList : QueryBase
		{
			public string CardName;
			[Melvezo.QueryReply]
			public List<int> AcquirableStageIdList;
		}
		public class UpdateCardList : MessageBase
		{
		}
		public class GetCardLevel : QueryBase
		{
			public string CardName;
			[Melvezo.QueryReply]
			public int Level = 1;
		}
		public class GetNewCard : QueryBase
		{
			public string CardName;
		}
		
		public class IsMyCard : QueryBase
		{
			public string CardName;
		}
	}
}
