/*
 * Shows one speech bubble on the home map that points players to a game mode. When registered, it
 * takes the guide entry for the user's level and checks it against the player's progress in that
 * mode. If the entry still applies, it pops a bubble at the matching map button. It puts the
 * bubble on its own sorting layer, and it destroys the bubble when the module unregisters.
 */
using ZenviRen;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.HomeMenu;
using EvtaRel.Duel;
using Melvezo;
using SELRINOR.Network;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen
{
    internal partial class ModeGuideModule : Module
    {
        [SceneObject("HomeMenuMap")]
        HomeMenuMap mapUI;

        [Injection]
        UserLevelDataModule userLevelData;

        /// <summary>
        /// Sorting order given to the bubble's added canvas so it draws over the map buttons.
        /// </summary>
        readonly int SORTING_ORDER = 10;

        public override void OnRegistered()
        {
            int userLevel = userLevelData.Level;
            ModeGuideData guideData = DB.ModeGuideDataRepository.GetData(userLevel);
            // A level without guide data, or a guide whose goal is already reached, leaves no
            // bubble.
            if(guideData != null && CheckStatus(guideData))
            {
                MakeBubbleSpeech(guideData);
            }
        }

        public override void OnUnregistering()
        {
            if (bubbleInstance != null)
            {
                // The reference is cleared after Destroy so later checks against null see that no
                // bubble exists.
                UnityEngine.Object.Destroy(bubbleInstance);
                bubbleInstance = null;
            }
        }

        void MakeBubbleSpeech(ModeGuideData guideData)
        {
            Transform target = FindButton(guideData.Target);
            string textKey = LocalizationDataRepository.TranslateText(guideData.GuideKey);
            // The translated text gets a bracketed prefix built from BubbleType and -1, and
            // SpeechBubble.PopInstant receives it as part of one string.
            string speech = "[" + guideData.BubbleType + ",-1]" + textKey;
            bubbleInstance = SpeechBubble.PopInstant(target, null, speech, Vector2.zero);

            // An override-sorting canvas lifts the bubble above surrounding UI regardless of its
            // parent's order.
            Canvas canvas = bubbleInstance.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = SORTING_ORDER;
        }

        Transform FindButton(string dataName)
        {
            // These names match the Target values CheckStatus accepts; for any other name
            // CheckStatus returns false, so MakeBubbleSpeech never gets one.
            switch (dataName)
            {
                case "Campaign":
                    return mapUI.Button_Campaign.transform;
                case "SpecialMission":
                    return mapUI.Button_SpecialMission.transform;
                case "Arena":
                    return mapUI.Button_RankedPvp.transform;
                case "Challenge":
                    return mapUI.Button_Challenge.transform;
                default:
                    break;
            }

            return null;
        }

        bool CheckStatus(ModeGuideData guideData)
        {
            switch (guideData.Target)
            {
                case "Campaign":
                    {
                        var query = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.CampaignStage, StageDifficulty.Normal);
                        if (query.Query())
                        {
                            // Progress must parse as an integer, or int.Parse throws. The guide
                            // shows while its stage is ahead of the last finished one: Progress
                            // "105" with LastID 103 gives true, and with LastID 105 gives false.
                            int StoryID = int.Parse(guideData.Progress);

                            return StoryID > query.LastID;
                        }
                        else
                        {
                            // With no finished stage, only the first repository entry for this
                            // target is shown, compared by Index, so a beginner sees the earliest
                            // campaign guide.
                            var guideDataList = DB.ModeGuideDataRepository.GetDatas();
                            ModeGuideData data = guideDataList.FirstOrDefault(x => x.Target == guideData.Target);

                            return data != null && data.Index == guideData.Index;
                        }
                    }
                case "SpecialMission":
                    {
                        var query = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.SpecialMission, StageDifficulty.Normal);
                        if (query.Query())
                        {
                            int StoryID = int.Parse(guideData.Progress);

                            return StoryID > query.LastID;
                        }
                        else
                        {
                            var guideDataList = DB.ModeGuideDataRepository.GetDatas();
                            ModeGuideData data = guideDataList.FirstOrDefault(x => x.Target == guideData.Target);

                            return data != null && data.Index == guideData.Index;
                        }
                    }
                case "Arena":
                    {
                        var rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
                        if (rankingArenaModule != null)
                        {
                            var serverData = GameSystem.FindModule<ServerDataModule>();
                            // No ranking PVP season record means the player has not played ranked;
                            // then only a guide set at the lowest tier, the first one listed,
                            // applies.
                            SeasonRecordRow arena = serverData.User.SeasonRecord.ReadByKey("rankingPVP");
                            if(arena == null)
                            {
                                var tier = PVPTierDataRepository.Find(guideData.Progress);
                                var minTier = PVPTierDataRepository.GetAllValues().First();
                                return minTier.Index == tier.Index;
                            }
                            else
                            {
                                var myData = PVPTierDataRepository.Find(arena.tier);
                                var newTierData = PVPTierDataRepository.Find(guideData.Progress);

                                if (myData != null && newTierData != null)
                                {
                                    // Shows when the player's tier index is above the guide's tier
                                    // index: player index 3 and guide index 2 gives true, and
                                    // equal indexes give false. If either tier is not found,
                                    // control falls to return false.
                                    return myData.Index > newTierData.Index;
                                }
                            }
                        }
                    }
                    break;
                case "Challenge":
                    {
                        var challengeModule = GameSystem.FindModule<ChallengeModule>();
                        // The challenge guide needs the module present and its arena available;
                        // otherwise it is not shown.
                        if (challengeModule != null && challengeModule.IsAvailableArena())
                        {
                            var rankingInfo = challengeModule.ReadMyInfo();
                            if (rankingInfo != null)
                            {
                                var myData = AdvancedArenaDataRepository.GetTierData(rankingInfo.tier);
                                var newTierData = AdvancedArenaDataRepository.GetTierData(guideData.Progress);

                                if (myData != null && newTierData != null)
                                {
                                    return myData.Index > newTierData.Index;
                                }
                            }
                            else
                            {
                                var tier = AdvancedArenaDataRepository.GetTierData(guideData.Progress);
                                var minTier = AdvancedArenaDataRepository.GetAllTierData().First();
                                // Without the player's own ranking info, the same lowest-tier rule
                                // as the Arena case applies, using the advanced arena tier list.
                                return minTier.Index == tier.Index;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            return false;
        }
    }
}
