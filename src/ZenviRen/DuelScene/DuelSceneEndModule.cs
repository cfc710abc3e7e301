/*
 * Turns the end-of-duel message into the next screen by duel type. OnHandle clears the duel
 * snapshot and then sends stage modes to StageEnd, PVP-style modes to PvpEnd with rewards from the
 * matching RewardModule generator, PVE modes to PveEnd, and roguelike back to its own state. Each
 * path ends by dispatching an MVStateModule switch message, in the Challenge and Infinity cases
 * only after an asynchronous ranking read calls back. lastPvpWin is the one piece of state kept
 * between calls: it is reset to false on registration and set by RecordLastPvpResult, which has to
 * run before a ranking duel ends for its result screen to show that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.MainMenu;
using ZenviRen.UI.Modal;
using ZenviRen.UI.PVP;
using static ZenviRen.UI.PVP.ResultView;
using Melvezo;
using ZenviRen.Presentation;
using static Melvezo.ToyModule;
using UnityEngine;
using ProductData = ZenviRen.UI.ProductData;

namespace ZenviRen.DuelScene
{
    public class DuelSceneEndModule : Module
    {
        /// <summary>
        /// Payload sent when a duel finishes. Names, player numbers and IsWin are all from the
        /// local player's side, and each handler derives winner and loser from them.
        /// </summary>
        public class DuelEndMessage : MessageBase
        {
            public DuelType DuelType;
            public PlayerNo MyPlayerNo;
            public PlayerNo OpponentPlayerNo;
            public string MyLeaderName;
            public string OpponentLeaderName;
            public string LastAttackerName;
            public DuelSceneParameter DuelSceneParameter;
            public bool IsWin;
            public TimeSpan DuelTime;
            public bool AbleToGetLoseReward;
        }

        [Injection] StoryModule storyModule;
        [Injection] RewardModule rewardModule;
        [Injection] MailModule mailModule;
        [Injection] HistoryModule historyModule;
        /// <summary>
        /// The ChallengeModule is held as arenaModule; only the Challenge branch of PvpEnd and
        /// CreateArenaPush use it.
        /// </summary>
        [Injection] ChallengeModule arenaModule;

        /// <summary>
        /// Read only by the ranking result branch of PvpEnd, where it is passed on as LastWin.
        /// </summary>
        bool lastPvpWin;

        public DuelSceneEndModule()
        {

        }

        public override void OnRegistered()
        {
            lastPvpWin = false;
        }

        /// <summary>
        /// Copies the last season's win flag from the ranking manager into lastPvpWin, to be read
        /// later when a ranking duel ends.
        /// </summary>
        public void RecordLastPvpResult()
        {
            var rankingManagerModule = GameSystem.FindModule<RankingManagerModule>();
            var lastSeasonRecord = rankingManagerModule.GetLastSeasonData();
            lastPvpWin = lastSeasonRecord.lastWin;
        }

        [Melvezo.Handler]
        void OnHandle(DuelEndMessage msg)
        {
            // The snapshot is deleted before the switch, so it happens for every duel type,
            // including unhandled ones that only log an error.
            DuelSnapshot.DeleteData();
            switch (msg.DuelType)
            {
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                case DuelType.Infinity:
                    StageEnd(msg);
                    break;

                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
                case DuelType.Challenge:
                case DuelType.SlotPVP:
                    // Random, friend, challenge and slot PVP share one reward generator; ranking
                    // and lab arena use their own below, but all of them go through PvpEnd.
                    PvpEnd(msg, rewardModule.GeneratePvpRewards(msg));
                    break;

                case DuelType.RankingPVP:
                case DuelType.RankingPVE:
                    PvpEnd(msg, rewardModule.GenerateRankingRewards(msg));
                    break;
                case DuelType.LabArena:
                    PvpEnd(msg, rewardModule.GenerateLabArenaRewards(msg));
                    break;
                case DuelType.PVE:
                case DuelType.ServerPVE:
                    PveEnd(msg);
                    break;
                case DuelType.Roguelike:
                    // Roguelike shows no result screen from here: a loss dispatches IsReset true
                    // to restart the run, a win keeps it.
                    new MVStateModule.SwitchToRoguelike(){IsReset = !msg.IsWin}.Dispatch();
                    break;
                case DuelType.SlotPVE:
                    PveEnd(msg);
                    break;
                default:
                    // Unlisted duel types only log the error; no state switch is dispatched.
                    Debug.LogError("NOT IMPLEMENTED DUEL MODE : " + msg.DuelType);
                    break;
            }
        }

        void PvpEnd(DuelEndMessage end, RewardModule.PvpRewardResult rewardResult)
        {
            // On a win the local side is the winner, otherwise the opponent is; names and player
            // numbers are swapped together so they stay paired.
            var winner = end.IsWin ? end.DuelSceneParameter.MyName : end.DuelSceneParameter.OpponentName;
            var loser = end.IsWin ? end.DuelSceneParameter.OpponentName : end.DuelSceneParameter.MyName;
            var winnerNo = end.IsWin ? end.MyPlayerNo : end.OpponentPlayerNo;
            var loserNo = end.IsWin ? end.OpponentPlayerNo : end.MyPlayerNo;
            var characterCardHistoryTypes = new List<string> { HistoryType.Recruit };
            var actionCardHistoryTypes = new List<string> { HistoryType.ActionCard };
            // For each side, used cards are read in two separate queries, one over recruit history
            // and one over action-card history, giving four lists for the result view.
            var winnerUsedCharacterCard = historyModule.GetResult(winnerNo, characterCardHistoryTypes);
            var winnerUsedActionCard = historyModule.GetResult(winnerNo, actionCardHistoryTypes);
            var loserUsedCharacterCard = historyModule.GetResult(loserNo, characterCardHistoryTypes);
            var loserUsedActionCard = historyModule.GetResult(loserNo, actionCardHistoryTypes);
            var timeSpan = end.DuelTime;
            var pvpData = new ShowResultView
            {
                DuelType = end.DuelType,
                Winner = winner,
                Loser = loser,
                WinnerNo = winnerNo,
                LoserNo = loserNo,
                ElapsedTime = timeSpan,
                UsedCharacterCardOfWinner = winnerUsedCharacterCard,
                UsedActionCardOfWinner = winnerUsedActionCard,
                UsedCharacterCardOfLoser = loserUsedCharacterCard,
                UsedActionCardOfLoser = loserUsedActionCard,
            };

            // pvpData is shared by every branch; the branches differ only in which result state
            // they dispatch and what extra data they attach.
            switch (end.DuelType)
            {
                case DuelType.Challenge:
                    // When the arena is not available, no result screen is shown: a coroutine
                    // returns to the main menu and shows the season-over dialogue instead.
                    if (!arenaModule.IsAvailableArena())
                    {
                        Chore.Execute(SwitchSceneAsyncOnChallengeSeasonEnd);
                    }
                    else
                    {
                        // The cached score and tier win over the pre-duel info, which is used only
                        // when they are null. Both are read before ReadRanking so they can be
                        // compared with the refreshed values in the callback.
                        var prevScore = arenaModule.MyScore ?? arenaModule.PreMyInfo.tierScore;
                        var prevTier = arenaModule.MyTier ?? arenaModule.PreMyInfo.tier;
                        var prevTierIndex = DB.AdvancedArenaDataRepository.GetTierData(prevTier).Index;
                            
                        // Everything below runs in the ranking callback, so the Challenge result
                        // screen is dispatched only once the ranking read completes.
                        arenaModule.ReadRanking(null, (my_, top_, near_, friends_) =>
                        {
                            var myInfo = arenaModule.ReadMyInfo();
                            var myTier = arenaModule.MyTier ?? myInfo.tier;

                            var tierData = DB.AdvancedArenaDataRepository.GetTierData(myTier);
                            // chaRowIsEnded holds the count of finished games, wins plus losses
                            // plus concedes.
                            var chaRowIsEnded = myInfo.win + myInfo.lose + myInfo.concede;

                            // When this duel is the only finished game, the push notifications are
                            // scheduled and the previous score is recomputed from the current
                            // score instead of the cached value.
                            if (chaRowIsEnded == 1)
                            {
                                CreateArenaPush();
                                if (end.IsWin)
                                {
                                    // On a win, the tier from myInfo is used when the new tier
                                    // index is not above the previous one, otherwise the previous
                                    // tier. E.g. previous index 3 and new index 2 uses the current
                                    // tier; new index 4 uses the previous tier.
                                    var recordTier = tierData.Index <= prevTierIndex ? myInfo.tier : prevTier;
                                    var diff = DB.AdvancedArenaDataRepository.GetTierData(recordTier).WinScore;
                                    // E.g. tierScore 120 with a WinScore of 20 gives prevScore
                                    // 100, so ScoreVariation below shows 20.
                                    prevScore = myInfo.tierScore - diff;
                                }
                                else
                                {
                                    // On a loss the comparison flips: the tier from myInfo is used
                                    // when the new index is at or above the previous one. Either
                                    // way ScoreVariation then equals that tier's LoseScore.
                                    var recordTier = tierData.Index >= prevTierIndex ? myInfo.tier : prevTier;
                                    var diff = DB.AdvancedArenaDataRepository.GetTierData(recordTier).LoseScore;
                                    prevScore = myInfo.tierScore - diff;
                                }
                            }


                            var todayWin = arenaModule.GetWinCount();
                            // Win rate as a percentage in float: 3 wins out of 4 finished games
                            // gives 75.
                            var winningRate = (myInfo.win * 100) / (float)(myInfo.win + myInfo.lose + myInfo.concede);
                            var rank = arenaModule.MyRank ?? 0;
                            var total = arenaModule.Top.Count;
                            // Rank as a percentage of the Top list size: rank 5 of 50 entries
                            // gives 10. A missing rank counts as 0.
                            var winningRatio = rank * 100 / (float)total;

                            // Exp and Score both hold tierScore, and ExpMax is the tier's upper
                            // score bound, so the bar fills as tierScore approaches that bound.
                            var data = new DuelResultUI.ChallengeResultData
                            {
                                Rank = rank,
                                RankRatio = winningRatio,
                                Tier = myTier,
                                TierIcon = tierData.Icon,
                                TierIndex = tierData.Index,
                                PreTierIndex = prevTierIndex,
                                Exp = myInfo.tierScore,
                                ExpMax = tierData.ScoreMaxRange,
                                Score = myInfo.tierScore,
                                ScoreVariation = myInfo.tierScore - prevScore,
                                Win = myInfo.win,
                                TodaysWin = todayWin,
                                Lose = myInfo.lose,
                                Concede = myInfo.concede,
                                WinningRate = winningRate
                            };

                            // The Challenge branch is the only one here that attaches
                            // ChallengeResultData to the result screen.
                            new MVStateModule.SwitchToDuelResult
                            {
                                PvpData = pvpData,
                                StageData = null,
                                IsWin = end.IsWin,
                                DsParam = end.DuelSceneParameter,
                                Rewards = rewardResult.Rewards,
                                ChallengeResultData = data,
                                LastAttackerName = end.LastAttackerName,
                                MyLeaderName = end.MyLeaderName
                            }.Dispatch();
                        });
                    }
                    break;

                case DuelType.RankingPVE:
                case DuelType.RankingPVP:
                    // The `as` cast yields null when the scene parameter is not a
                    // PVPDuelSceneParameter, and that null is passed on as DsParam.
                    var param = end.DuelSceneParameter as PVPDuelSceneParameter;
                    // Ranking results get their own state, which also receives lastPvpWin and the
                    // elapsed time.
                    new MVStateModule.SwitchToRankResult
                    {
                        PvpData = pvpData,
                        IsWin = end.IsWin,
                        LastWin = lastPvpWin,
                        MyPlayerNo = end.MyPlayerNo,
                        DsParam = param,
                        ElapsedTime = timeSpan,
                        Rewards = rewardResult.Rewards,
                    }.Dispatch();
                    break;
                case DuelType.LabArena:
                    // Lab arena uses the same cast as the ranking branch but passes neither
                    // LastWin nor the elapsed time.
                    var labArenaParam = end.DuelSceneParameter as PVPDuelSceneParameter;
                    new MVStateModule.SwitchToLabArenaResult
                    {
                        PvpData = pvpData,
                        IsWin = end.IsWin,
                        MyPlayerNo = end.MyPlayerNo,
                        DsParam = labArenaParam,
                        Rewards = rewardResult.Rewards,
                    }.Dispatch();
                    break;
                default:
                    // The remaining types reaching PvpEnd (random, friend and slot PVP) use the
                    // generic result screen with no stage or challenge data.
                    new MVStateModule.SwitchToDuelResult
                    {
                        PvpData = pvpData,
                        StageData = null,
                        IsWin = end.IsWin,
                        DsParam = end.DuelSceneParameter,
                        Rewards = rewardResult.Rewards,
                        LastAttackerName = end.LastAttackerName,
                        MyLeaderName = end.MyLeaderName
                    }.Dispatch();
                    break;
            }
        }

        /// <summary>
        /// Coroutine started with Chore.Execute. It switches to the main menu only if it is not
        /// already there, waits out any transition, waits for the display, and then opens a confirm
        /// dialogue with localized text.
        /// </summary>
        IEnumerator SwitchSceneAsyncOnChallengeSeasonEnd()
        {
            var state = GameSystem.FindModule<MVStateModule>();
            if (state.CurrentState != MVStateModule.State.MainMenu)
            {
                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
            }

            yield return WaitFor.Update(); // 트랜지션이 예약이 되어 있을 수도 있으므로.

            var transition = GameSystem.FindModule<SceneTransition>();
            // Polls once per frame; a missing SceneTransition module ends the wait at once.
            while (transition != null && transition.InTransition())
            {
                yield return WaitFor.Update();
            }

            yield return WaitFor.OnDisplaying();

            // The dialogue only informs the player; no action is attached to the confirm button.
            new ModalModule.OpenDialogueMessage()
            {
                Description = DB.LocalizationDataRepository.TranslateText("Text/Challenge/SeasonOverMessage"),
                ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
            }.Dispatch();
        }

        /// <summary>
        /// Stage modes end in one of three ways: Infinity shows wave rewards and ranking records, a
        /// stage with an after-comics scene plays the comics instead of a result screen, and every
        /// other stage shows a plain stage result.
        /// </summary>
        void StageEnd(DuelEndMessage msg)
        {
            var stageData = StoryModeConverter.GetStageData(msg.DuelType, msg);
            var comicsDuelType = StoryModeConverter.GetAfterComicsScene(msg.DuelType, msg);

            if (msg.DuelType == DuelType.Infinity)
            {
                // The waves are fetched before the reward is generated, and at 383 they replace
                // the generated list for display.
                var waves = mailModule.PeekStageRewards(stageData.ID);
                var rewardResult = rewardModule.GenerateStageReward(msg, stageData);
                
                // 무한의 탑의 경우 보여지지 않을 마지막 웨이브의 보상을 미리 제거한다.
                if (rewardResult.Rewards.Count > 0)
                {
                    rewardResult.Rewards.RemoveAt(rewardResult.Rewards.Count - 1);
                }
                
                // Flattens the remaining reward waves into one ProductData list for the Infinity
                // summary total.
                List<ProductData> totalRewardList = new List<ProductData>();
                foreach (var wave in rewardResult.Rewards)
                {
                    totalRewardList.AddRange(wave.Select(x => new ProductData(x)));
                }
                
                // After flattening, the displayed per-wave rewards become the peeked waves, so the
                // generated rewards only feed TotalRewardList.
                rewardResult.Rewards = waves;

                // The previous best rank, wave and turn are read before the ranking refresh, so
                // the callback can compare them against the new values.
                var prevRank = storyModule.InfinityRank;
                var prevWave = storyModule.InfinityWave;
                var prevTurn = storyModule.InfinityTurn;

                storyModule.ReadInfinityRanking(rank =>
                {
                    // When myInfo is null, only the reward total is filled and every record field
                    // keeps its default.
                    DuelResultUI.InfinityResultData infinityResultData = null;
                    if (rank.myInfo != null)
                    {
                        // Record rules: a lower rank is better; a wave is a record when the floor
                        // passes the previous one; a turn is a record only on the same floor with
                        // fewer turns. A missing previous value counts as a record. E.g. previous
                        // floor 10 at 50 turns, now floor 10 at 45, sets only TurnNewRecord. The
                        // displayed Wave comes from stageData.Number, not from the ranking floor.
                        infinityResultData = new DuelResultUI.InfinityResultData
                        {
                            Rank = rank.myInfo.rank,
                            RankNewRecord = !prevRank.HasValue || rank.myInfo.rank < prevRank.Value,
                            Wave = stageData.Number,
                            WaveNewRecord = !prevWave.HasValue || rank.myInfo.floor > prevWave.Value,
                            Turn = rank.myInfo.totalTurn,
                            TurnNewRecord = !prevTurn.HasValue || rank.myInfo.floor == prevWave.GetValueOrDefault() && prevWave.HasValue && rank.myInfo.totalTurn < prevTurn.Value,
                            TotalRewardList = totalRewardList
                        };
                    }
                    else
                    {
                        //티어 포인트가 0일때 랭킹에 등록이 안돼서 Rank 정보 등이 날라가는데 이런 경우 보상 정보라도 표시하기 위해..
                        infinityResultData = new DuelResultUI.InfinityResultData()
                        {
                            TotalRewardList = totalRewardList
                        };
                    }
                    
                    new MVStateModule.SwitchToDuelResult
                    {
                        StageData = stageData,
                        IsWin = msg.IsWin,
                        Rewards = rewardResult.Rewards,
                        LastAttackerName = msg.LastAttackerName,
                        MyLeaderName = msg.MyLeaderName,
                        DsParam = msg.DuelSceneParameter,
                        InfinityReulstData = infinityResultData,
                    }.Dispatch();
                }, null);
            }
            else if (comicsDuelType.IsNullOrEmpty())
            {
                var rewardResult = rewardModule.GenerateStageReward(msg, stageData);
                new MVStateModule.SwitchToDuelResult
                {
                    StageData = stageData,
                    IsWin = msg.IsWin,
                    Rewards = rewardResult.Rewards,
                    LastAttackerName = msg.LastAttackerName,
                    MyLeaderName = msg.MyLeaderName,
                    DsParam = msg.DuelSceneParameter
                }.Dispatch();
            }
            else
            {
                // The comics path generates no reward and shows no result here; only the scene
                // name and stage ID are passed on.
                new MVStateModule.SwitchToCampaignComics()
                {
                    SceneName = comicsDuelType,
                    ComicsStageID = stageData.ID,
                }.Dispatch();
            }
        }

        /// <summary>
        /// Builds the same winner and loser summary as PvpEnd but always goes to the generic result
        /// screen with an empty reward list.
        /// </summary>
        void PveEnd(DuelEndMessage end)
        {
            var winner = end.IsWin ? end.DuelSceneParameter.MyName : end.DuelSceneParameter.OpponentName;
            var loser = end.IsWin ? end.DuelSceneParameter.OpponentName : end.DuelSceneParameter.MyName;
            var winnerNo = end.IsWin ? end.MyPlayerNo : end.OpponentPlayerNo;
            var loserNo = end.IsWin ? end.OpponentPlayerNo : end.MyPlayerNo;
            var characterCardHistoryTypes = new List<string> { HistoryType.Recruit };
            var actionCardHistoryTypes = new List<string> { HistoryType.ActionCard };
            var winnerUsedCharacterCard = historyModule.GetResult(winnerNo, characterCardHistoryTypes);
            var winnerUsedActionCard = historyModule.GetResult(winnerNo, actionCardHistoryTypes);
            var loserUsedCharacterCard = historyModule.GetResult(loserNo, characterCardHistoryTypes);
            var loserUsedActionCard = historyModule.GetResult(loserNo, actionCardHistoryTypes);
            var timeSpan = end.DuelTime;
            var pvpData = new ShowResultView
            {
                DuelType = end.DuelType,
                Winner = winner,
                Loser = loser,
                WinnerNo = winnerNo,
                LoserNo = loserNo,
                ElapsedTime = timeSpan,
                UsedCharacterCardOfWinner = winnerUsedCharacterCard,
                UsedActionCardOfWinner = winnerUsedActionCard,
                UsedCharacterCardOfLoser = loserUsedCharacterCard,
                UsedActionCardOfLoser = loserUsedActionCard,
            };

            // An empty list rather than null is passed as Rewards, so the result screen gets a
            // valid but empty reward set.
            new MVStateModule.SwitchToDuelResult
            {
                PvpData = pvpData,
                StageData = null,
                IsWin = end.IsWin,
                DsParam = end.DuelSceneParameter,
                Rewards = new List<IEnumerable<MailRewardData>>(),
                LastAttackerName = end.LastAttackerName,
                MyLeaderName = end.MyLeaderName
            }.Dispatch();
        }

        /// <summary>
        /// Schedules two local pushes around the last season's end time, one hour before it and one
        /// hour after it. Nothing is scheduled when LastSeason is null.
        /// </summary>
        void CreateArenaPush()
        {
            var lastSeason = arenaModule.LastSeason;
            if (lastSeason != null)
            {
                // The end time is read as UTC and converted to device-local time. E.g. a season
                // ending at 21:00 local gives pushes at 20:00 and 22:00.
                var dt = TimeZone.CurrentTimeZone.ToLocalTime(lastSeason.endTime.Value.ToDateTime(SilvervineServerEngine.Timezone.UTC));
                var preTime = dt.AddHours(-1);
                new ToyLocalPush()
                {
                    localPushType = LocalPushType.ChallengeClose,
                    pushMsg = DB.LocalizationDataRepository.TranslateText("Text/Push/ArenaEnd"),
                    sendTime = preTime,
                }.Dispatch();

                // The second push uses the same end time, one hour later, and a different push
                // type and message.
                var postTime = dt.AddHours(1);
                new ToyLocalPush()
                {
                    localPushType = LocalPushType.ChallengeReward,
                    pushMsg = DB.LocalizationDataRepository.TranslateText("Text/Push/ArenaReward"),
                    sendTime = postTime,
                }.Dispatch();
            }
        }
    }
}
