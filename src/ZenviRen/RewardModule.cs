/*
 * Collects the rewards for a finished stage or duel from MailModule and wraps them in result
 * objects. Stage rewards are chosen by stage type. The three duel reward methods all take the duel
 * rewards stored under the opponent's name.
 */
using System.Collections.Generic;
using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel.Duel;
using ZenviRen.UI;
using EvtaRel;
using IxmeZa;

namespace ZenviRen
{
	class RewardModule : Module
	{
		public class StageRewardResult
		{
			public StageDataBase StageData { get; set; }
			public List<IEnumerable<MailRewardData>> Rewards { get; set; }
		}

		[Injection]
		MailModule mailModule = null;

		public class PvpRewardResult
        {
			public List<IEnumerable<MailRewardData>> Rewards { get; set; }
		}

		public StageRewardResult GenerateStageReward(DuelSceneEndModule.DuelEndMessage msg, StageDataBase stageData)
		{
			List<IEnumerable<MailRewardData>> rewards;
			// Event stages use their own reward store. Infinity stages gather every stage of the
			// chapter up to the one played, and all other stages take only their own rewards.
			if (stageData is EventModeStageData)
			{
				rewards = mailModule.PopEventStageRewards(stageData.ID);
			}
			else if (stageData is InfinityStageData)
			{
				rewards = new List<IEnumerable<MailRewardData>>();
				var chapterData = InfinityModeDataRepository.GetChapterDataByStageId(stageData.ID);
				// The range runs from the chapter's first stage through this one, inclusive. With
				// StageIDFrom 301 and stage 304, the rewards from 301, 302, 303 and 304 are joined
				// in that order.
				for (int s = chapterData.StageIDFrom; s <= stageData.ID; s++)
				{
					rewards.AddRange(mailModule.PopStageRewards(s));
				}
			}
			else
			{
				rewards = mailModule.PopStageRewards(stageData.ID);
			}

			StageRewardResult rslt = new StageRewardResult() 
			{ 
				StageData = stageData,
				Rewards = rewards
			};

			return rslt;
		}

		public PvpRewardResult GenerateRankingRewards(DuelSceneEndModule.DuelEndMessage msg)
		{
			var rewards = mailModule.PopDuelRewards(msg.DuelSceneParameter.OpponentName);

			var rslt = new PvpRewardResult
			{
				Rewards = rewards
			};

			return rslt;
		}

		public PvpRewardResult GenerateLabArenaRewards(DuelSceneEndModule.DuelEndMessage msg)
		{
			var rewards = mailModule.PopDuelRewards(msg.DuelSceneParameter.OpponentName);

			var rslt = new PvpRewardResult
			{
				Rewards = rewards
			};

			return rslt;
		}

		public PvpRewardResult GeneratePvpRewards(DuelSceneEndModule.DuelEndMessage msg)
        {
			var rewards = mailModule.PopDuelRewards(msg.DuelSceneParameter.OpponentName);

			var rslt = new PvpRewardResult
			{
				Rewards = rewards
			};

			return rslt;
		}
	}
}
