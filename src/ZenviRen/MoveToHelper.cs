/*
 * Sends the game to a target state by dispatching the matching switch message; the string overload
 * parses a state name first. Special mission, event mode, campaign comics and shop get dedicated
 * messages, and the rest use SwitchToState. The two arena states are skipped without notice when
 * unavailable, using the same conditions DailyMissionMainModule uses to disable missions leading
 * there.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;
using ZenviRen.DailyMission;
using Melvezo;
using IxmeZa;

namespace ZenviRen
{
    public static class MoveToHelper
    {
        public static void MoveToScene(MVStateModule.State state)
        {
            MoveTo_Internal(state);
        }

        public static void MoveToScene(string state)
        {
            var eState = EnumEx.Parse<MVStateModule.State>(state);
            MoveTo_Internal(eState);
        }

        static void MoveTo_Internal(MVStateModule.State state)
        {

            if (state == MVStateModule.State.SpecialMission)
            {
                // No stage id is given with the switch.
                new MVStateModule.SwitchToSpecialMission() { StageId = null }.Dispatch();
            }
            else if (state == MVStateModule.State.EventMode)
            {
                new MVStateModule.SwitchToEventMode { StageGroupId = null, IsDailyEvent = true }.Dispatch();
            }
            else if (state == MVStateModule.State.CampaignComics)
            {
                // Looks up the succeeding stage; if it opens with an intro comic the comic scene
                // is entered, otherwise the world map.
                var stageDatas = DB.CampaignStageDataManager;
                var nextStageId = stageDatas.GetSucceedingStageID();
                var nextStageData = stageDatas.GetStageDataByID(nextStageId);

                if (nextStageData.IsIntroComics())
                {
                    var unlockCheck = new UnlockMessage.IsAvailableProgressQuery( nextStageId.ToString(), true);
                    // Stops only when the stage's unlock query is answered and reports it locked.
                    if (unlockCheck.Query() == true && !unlockCheck.IsAvailable)
                    {
                        return;
                    }

                    Action nextAction = null;
                    // For a battle stage the comic gets a follow-up that starts the duel;
                    // otherwise NextAction stays null.
                    if (nextStageData.IsBattle)
                    {
                        nextAction = () =>
                        {
                            DuelScene.DuelFactory.CreateDuel(nextStageData);
                        };
                    }
                    
                    new MVStateModule.SwitchToCampaignComics
                    {
                        SceneName = nextStageData.Comics,
                        ComicsStageID = nextStageData.ID,
                        NextAction = nextAction
                    }.Dispatch();
                }
                else
                {
                    new MVStateModule.SwitchToWorldmap().Dispatch();
                }
            }
            else if (state == MVStateModule.State.Shop)
            {
                new MVStateModule.SwitchToShop().Dispatch();
            }
            else if (state == MVStateModule.State.ArenaPreparation)
            {
                var challengeModule = GameSystem.FindModule<ChallengeModule>();
                // Blocked when no schedule exists or the arena is not available.
                if (challengeModule.Schedule == null || challengeModule.IsAvailableArena() == false)
                {
                    return;
                }

                new MVStateModule.SwitchToState(state).Dispatch();
            }
            else if (state == MVStateModule.State.RankStandby)
            {
                var rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
                // Blocked only for a last-tier player when no season is running.
                if (rankingArenaModule.IsLastTier() == true && rankingArenaModule.IsRunningSeason(false) == false)
                {
                    return;
                }

                new MVStateModule.SwitchToState(state).Dispatch();
            }
            else
            {
                new MVStateModule.SwitchToState(state).Dispatch();
            }
        }
    }
}
