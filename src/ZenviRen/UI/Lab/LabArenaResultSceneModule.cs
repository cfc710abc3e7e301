/*
 * Builds the lab arena result screen once the module is registered and handles that screen's
 * buttons. The constructor stores the outcome, the player's side, the room parameters, the rewards
 * and a ranking result message. OnRegistered reads the player's starting tier and score, then asks
 * LabArenaModule to fill the tier panel through one of two callbacks, and either callback may
 * trigger a tier-change popup. The rank screen, reward presentation and leader voice start right
 * after that request. The handlers then send the player to the deck editor, to matching or to the
 * saved ranking result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DeckEditor;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.UI.DuelResult;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.PVP.ResultView;
using ZenviRen.UI.Rank;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using static MVStateModule;
using SELRINOR.Network;
using SilvervineServerEngine;

namespace ZenviRen.UI.Lab
{
    internal class LabArenaResultSceneModule : Module
    {
        [Injection] private LabArenaModule labArenaModule;
        [Injection] private PlayRewardModule playReward;

        private bool isWin;
        private bool isStartRanking;
        private EvtaRel.PlayerNo myPlayerNo;
        private PVPDuelSceneParameter dsParam;

        private List<IEnumerable<MailRewardData>> rewards;
        /// <summary>
        /// Re-dispatched unchanged by the ShowHistory handler; when it is null, that button does
        /// nothing.
        /// </summary>
        private ShowResultView pvpData; // 랭킹전 결과 정보

        public LabArenaResultSceneModule(bool isWin, EvtaRel.PlayerNo myPlayerNo, PVPDuelSceneParameter dsParam, List<IEnumerable<MailRewardData>> rewards, ShowResultView pvpData)
        {
            this.isWin = isWin;
            this.myPlayerNo = myPlayerNo;
            this.dsParam = dsParam;
            this.rewards = rewards;
            this.pvpData = pvpData;
        }

        public override void OnRegistered()
        {
            InitializeLabArenaResultUI();
        }

        private void InitializeLabArenaResultUI()
        {
            // Player1 reads playerA and any other value reads playerB.
            var myInfo = myPlayerNo == EvtaRel.PlayerNo.Player1 ? dsParam.RoomInfo.playerA : dsParam.RoomInfo.playerB;

            var deckInfo = myInfo.deckInfo;
            var leaderCard = deckInfo.LeaderCard;

            var fromScore = 0;
            // 처음 티어 정보
            int fromTierIndex = 0;
            var pvpRecordInfo = myInfo.record;
            // Without a record, the starting tier index and score stay 0, so the panel compares
            // against tier index 0.
            if (pvpRecordInfo != null)
            {
                var fTierInfo = PVPMainRuleLaboratoryDataRepository.Find(pvpRecordInfo.tier);
                fromTierIndex = fTierInfo.Index;
                fromScore = pvpRecordInfo.tierScore;
            }

            // Both callbacks capture fromScore and fromTierIndex as locals, so the score change is
            // measured against the values read above; e.g. a start of 120 and a record of 150
            // gives ScoreVariation 30.
            labArenaModule.InitLabArenaResult(
                (record, ranking) =>
                {
                    var rtInfo = PVPMainRuleLaboratoryDataRepository.Find(record.tier);
                    // Rank is 0 when the ranking has no entry for this player.
                    var rank = ranking.myInfo == null ? 0 : ranking.myInfo.rank;

                    var msg = new RankingArenaResultUI.Initialize
                              {
                                  Rank = rank,
                                  TierIcon = rtInfo.Icon,
                                  Exp = record.tierScore,
                                  ExpMax = rtInfo.RangeMax,
                                  Score = record.tierScore,
                                  ScoreVariation = record.tierScore - fromScore
                              };
                    msg.Dispatch();

                    // A higher index counts as a promotion and a lower one as a demotion; equal
                    // indexes show no tier popup.
                    if (fromTierIndex != rtInfo.Index)
                    {
                        TierChange(fromTierIndex < rtInfo.Index, rtInfo.DisplayName, CongratulationsPopup.CongraturationType.Medal);
                    }
                },
                record =>
                {
                    // record는 결과 데이터가 없을수도 있으므로 번들의 가장 낮은 등급 정보로 표시한다.
                    PVPMainRuleLaboratoryData rankInfo;
                    int curScore;

                    // The second callback always shows rank 0. A null record is shown with score 0
                    // against a start reset to 0, so ScoreVariation is 0. fromTierIndex is not
                    // reset, so a starting index that differs from the first tier's still triggers
                    // TierChange.
                    if (record != null)
                    {
                        rankInfo = PVPMainRuleLaboratoryDataRepository.Find(record.tier);
                        curScore = record.tierScore;
                    }
                    else
                    {
                        rankInfo = PVPMainRuleLaboratoryDataRepository.GetAllValues().First();
                        curScore = 0;
                        
                        // 처음 티어 정보 동일하게
                        fromScore = 0;
                    }

                    var msg = new RankingArenaResultUI.Initialize
                              {
                                  Rank = 0,
                                  TierIcon = rankInfo.Icon,
                                  Exp = curScore,
                                  ExpMax = rankInfo.RangeMax,
                                  Score = curScore,
                                  ScoreVariation = curScore - fromScore
                              };
                    msg.Dispatch();

                    if (fromTierIndex != rankInfo.Index)
                    {
                        TierChange(fromTierIndex < rankInfo.Index, rankInfo.DisplayName, CongratulationsPopup.CongraturationType.Medal);
                    }
                });

            var dmsg = new RankResultUI.Initialize();
            dmsg.IsLabArena = true;
            dmsg.IsRankingArena = true;
            dmsg.IsWin = isWin;
            dmsg.MyLeader = leaderCard;
            dmsg.Dispatch();

            this.playReward.Initialize(rewards);

            playReward.PlayPresentation();
            VoiceHelper.PlayVoice(leaderCard
                                , isWin ? VoiceHelper.VoiceType.MatchWin
                                        : VoiceHelper.VoiceType.MatchLoss
                                , -1
                                , 0f);
        }
        
        
        /// <summary>
        /// 티어 변동 체크
        /// 승급했으면 축하 팝업, 강등 되었으면 안내 다이얼로그를 띄운다.
        /// </summary>
        private void TierChange(bool isTierUp, string displayToTier, CongratulationsPopup.CongraturationType type)
        {
            var module = ServerDataModule.GetInstance();
            var lpt = module.User.LastPlayTime.TryRead();
            
            // The reward lookup uses the server's last lab arena play time when it is present;
            // otherwise it uses the current UTC time and logs an error.
            var nowTm = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            if (lpt != null && lpt.labArena.HasValue)
            {
                nowTm = lpt.labArena.Value;
            } else Trace.Error("TierChange - row.labArena 가 null 입니다");

            var mailModule = MailModule.GetInstance();
            var key = "LAB_ARENA_PROMOTE_REWARD";
            // Promotion rewards are popped for both promotions and demotions, because this runs
            // before the direction is checked.
            var promoteRewards = mailModule.PopPromoteRewards(key, nowTm);

            Action showAction;

            if (isTierUp)
            {
                Action confirmAction = null;
                // The reward button gets an action only when rewards were returned; otherwise
                // OnClickReward stays null.
                if (promoteRewards.Any())
                {
                    confirmAction = () =>
                    {
                        var msg = new ModalModule.OpenMailRewardCall();
                        msg.RewardKey = key;
                        msg.RewardDataList = promoteRewards;
                        msg.Dispatch();
                    };
                }

                showAction = () =>
                {
                    var msg = new ModalModule.OpenCongraturationsPopup();
                    msg.Type = type;
                    msg.Tier = displayToTier;

                    msg.OnClickReward = confirmAction;

                    msg.Dispatch();
                };
            }
            else
            {
                showAction = () =>
                {
                    // The localized demotion text is formatted with the new tier's display name as
                    // its argument.
                    var openDialogMessage = new ModalModule.OpenDialogueMessage
                                            {
                                                Description = string.Format(KoreanFormatter.CurrentInfo, $"{LocalizationDataRepository.TranslateText("Text/PromotePopup/2")}", displayToTier),
                                                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                                            };
                    openDialogMessage.Dispatch();
                };
            }

            // When a level-up is pending, the tier popup or dialog is deferred until the level-up
            // popup is closed; otherwise it opens at once.
            var levelUp = new IsLevelUp().Query();
            if (levelUp)
            {
                var msg = new LevelUpPopupMessage();
                msg.OnClickClose = showAction;
                msg.Dispatch();
            }
            else
            {
                showAction.Invoke();
            }
        }

        [Handler]
        private void Handler(RankResultUI.GoToMenu msg)
        {
            // Does nothing unless the lab arena season is running.
            if (labArenaModule.IsRunningSeason(true))
            {
                var changeSceneMsg = new SwitchToContentsDeckEditor();
                changeSceneMsg.DeckType = DeckType.Laboratory_Arena;
                changeSceneMsg.Dispatch();
            }
        }

        [Handler]
        private void Handler(RankResultUI.PlayNextDuel msg)
        {
            // isStartRanking is set after the first dispatch and never cleared here, so repeated
            // clicks start matching at most once.
            if (isStartRanking == false && labArenaModule.IsRunningSeason(true))
            {
                var duelType = DuelType.LabArena;
                var dmsg = new SwitchToMatching(duelType);
                dmsg.Dispatch();

                isStartRanking = true;
            }
        }

        [Handler]
        private void Handler(PlayRewardModule.ExitPlayReward msg)
        {
            // Pushes a UI history entry whose back action returns to the lab arena deck editor,
            // the same destination as GoToMenu but without the season check.
            var historyMassage = new UIHistoryModule.PushHistory();
            historyMassage.Name = "LabArena";
            historyMassage.NameKey = "Text/UIHistory/UIHistoryData/Name/LabArena";
            historyMassage.OnBack = () =>
            {
                var changeSceneMsg = new SwitchToContentsDeckEditor();
                changeSceneMsg.DeckType = DeckType.Laboratory_Arena;
                changeSceneMsg.Dispatch();
            };
            historyMassage.Dispatch();
        }

        [Handler]
        private void Handler(RankResultUI.ShowHistory msg)
        {
            if (pvpData != null)
            {
                pvpData.Dispatch();
            }
        }
    }
}
