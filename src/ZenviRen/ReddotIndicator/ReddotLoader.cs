/*
 * Builds the red-dot indicator state when an init message arrives and clears it on a reset
 * message. Initialization first dispatches the AlertGoalModule init call. It then has reddotModule
 * set itself up and fills ContentStatus from saved PlayerPrefs flags. Last, it asks reddotModule
 * to recompute each live indicator, so the saved flags are in place before the live updates run.
 */
using UnityEngine.UI;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace ZenviRen.ReddotIndicator
{
	class ReddotLoader : Module
	{
		[Injection]
		PlayerPrefsModule playerPrefsModule;
		[Injection]
		ReddotIndicatorModule reddotModule = null;

		[Handler]
		void OnHandle(ReddotMessage.InitIndicatorMessage msg)
		{
			new AlertGoalModule.InitCall().Dispatch(null);

			InitInidcator();
		}

		[Handler]
		void OnHandle(ReddotMessage.ResetIndicatorMessage msg)
		{
			reddotModule.Reset();
		}

		void InitInidcator()
		{
			reddotModule.InitModule();

			LoadSavedContentIndicatorStatus();

			LoadChangedIndicatorStatus();
		}

		void LoadSavedContentIndicatorStatus()
		{
			foreach (IndicatorData type in System.Enum.GetValues(typeof(IndicatorData)))
			{
				// Bottom menu entries are not read from PlayerPrefs. They start false here and are
				// worked out in the second pass.
				if (type.IsBottomMenuType())
				{
					reddotModule.IndicatorData.ContentStatus.Add(type, false);
					continue;
				}

				string key = reddotModule.CreateContentIndicatorKey(type);
				bool state = playerPrefsModule.GetBool_Reddot(key, false);
					
				reddotModule.IndicatorData.ContentStatus.Add(type, state);

				// Guild types also pass their saved flag to reddotModule, so its guild state
				// matches ContentStatus.
				if (type.IsGuildType())
				{
					reddotModule.SetGuildModuleState(type, state);
				}
			}

			// This is a separate pass so that every non-bottom entry is already in ContentStatus
			// when the bottom menu entries are checked.
			foreach (IndicatorData type in System.Enum.GetValues(typeof(IndicatorData)))
			{
				if (type.IsBottomMenuType())
					reddotModule.CheckBottomMenuIndicatorStatus(type);
			}
		}

		void LoadChangedIndicatorStatus()
		{
			reddotModule.UpdateDailyMissionIndicator();
			reddotModule.UpdateAttendanceIndicatorStatus();
			reddotModule.UpdateMailIndicatorStatus();
			reddotModule.UpdateFriendIndicatorStatus();
			reddotModule.UpdateGuildIndicatorStatus();
			reddotModule.UpdateGuildJoinRequestIndicatorStatus();
			reddotModule.UpdateGuildChatIndicatorStatus();
			reddotModule.UpdateGuildCardRequestableIndicatorStatus();
			reddotModule.UpdateCardIndicatorStatus();
			reddotModule.LoadLeaderIndicatorStatus();
			reddotModule.CheckAndUpdateShopIndicator();
			reddotModule.UpdateNoticeIndicatorStatus();

			reddotModule.UpdateCollectionIndicatorStatus();
			reddotModule.UpdateTrialIndicatorStatus();
			reddotModule.UpdateChallengeIndicatorStatus();
			reddotModule.UpdateArenaIndicatorStatus();
			reddotModule.UpdateSpecialOpsIndicatorStatus();
			reddotModule.UpdateDailyStageIndicatorStatus();
		}
	}
}
