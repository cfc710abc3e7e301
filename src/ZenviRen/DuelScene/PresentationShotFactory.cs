/*
 * Turns each duel execution record into the presentation shot that shows it on screen, with one
 * OnHandle overload per execution type, each marked with ShotAttribute. Most overloads copy fields
 * from the execution into a shot constructor, resolving card ids through duel.FindCardDesc and
 * slot enums through BattlefieldModule along the way. A null return means that execution gets no
 * shot, either because a flag on the execution or the duel turns it off, because required
 * presentation data is missing, or because the type never produces one. Whose side a shot shows is
 * decided by comparing the execution's player with duel.MyPlayerNo. Some overloads hand the work
 * to CombatShotFactory or to the TriggerShotFactory module instead of building the shot here.
 */
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Holds no fields of its own. Each overload reads its arguments plus static lookups such as
    /// BattlefieldModule, CardDataRepository, PresentationDataRepository and GameSystem. The
    /// exception is SendDirectLeaderAttackTargetSlotEnums, which also writes a static flag on
    /// DirectLeaderAttackShot.
    /// </summary>
    public class PresentationShotFactory : PresentationShotFactoryBase
    {
        /// <summary>
        /// The coin toss gets a shot only in PvP duels; in every other duel type the method returns
        /// null, so the toss is not shown.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(CoinToss execution, Duel duel)
        {
            if (duel.DuelType.IsPvp())
                return new CoinTossShot(execution.FirstPlayerNo);
            else
                return null;
        }
        
        /// <summary>
        /// Recruit from hand. The controller comes from the card description rather than the
        /// execution, the resource gain comes from GetResourceCount, and no recruit option is
        /// passed (null). This differs from the script path in RecruitCharacterScript.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(RecruitCharacter execution, Duel duel)
        {
            // The FindCardDesc result is dereferenced on the next line, so CardId must resolve to
            // a card in this duel.
            var card = duel.FindCardDesc(execution.CardId);            
            return new RecruitCharacterShot(duel, card.Controller, execution.SlotEnum, card, execution.GetResourceCount, null);
        }
        /// <summary>
        /// Both players' slot machine picks go into a single shot rather than one shot per player.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SelectCardFromSlotMachine execution, Duel duel)
        {
            return new RecruitCharacterFromSlotMachineShot(duel, execution.Player1SelectedCardInfos, execution.Player2SelectedCardInfos);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(ActionRecord execution, Duel duel)
        {
            return new ActionRecordShot(execution.PlayerNo, execution.Key, execution.Value);
        }

        /// <summary>
        /// One card is added to a hand. For the local player the actual card description is passed;
        /// for the opponent only a count of 1 is passed, so the card's identity never reaches the
        /// enemy shot. The second argument is true here, whereas the SimpleDrawCard paths in
        /// DrawCard pass false.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(AddHandCard execution, Duel duel)
        {
            var card = duel.FindCardDesc(execution.CardId);
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new AddMyHandCardShot(card, true);
            }
            else
            {
                return new AddEnemyHandCardShot(1, true);
            }
        }

        /// <summary>
        /// When PlayPresentation is false the shot is suppressed entirely. Otherwise the per-slot
        /// combat results, leader death and whether the attacking player is at full HP are passed
        /// through.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(AllOutAttack execution, Duel duel)
        {
            if (!execution.PlayPresentation)
                return null;

            return new AllOutAttackShot(duel, execution.PlayerNo, execution.CombatPerSlotResults, execution.LeaderDead, execution.IsAttackPlayerFullHp);
        }
                
        /// <summary>
        /// Shot construction is delegated to CombatShotFactory using the main attack result.
        /// SetBattleLog is applied to the returned shot before it is handed back.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(CombatCharacter execution, Duel duel)
        {
            return CombatShotFactory.CreateShot(execution.MainAttackResult).SetBattleLog();
        }

        /// <summary>
        /// Card ids become card descriptions in list order. The local player's cards get
        /// DiscardMyCardShot and the opponent's get DiscardOpponentCardShot.
        /// DiscardCardPresentationScript and RemoveHandCard below map to the same pair of shots, so
        /// discards and hand removals share one presentation path.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(DiscardCard execution, Duel duel)
        {
            var cardList = execution.CardIdList.Select(cardId => { return duel.FindCardDesc(cardId); }).ToList();
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new DiscardMyCardShot(cardList);
            }
            else
            {
                return new DiscardOpponentCardShot(cardList);
            }
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(DiscardCardPresentationScript execution, Duel duel)
        {
            var cardList = execution.CardIdList.Select(cardId => { return duel.FindCardDesc(cardId); }).ToList();
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new DiscardMyCardShot(cardList);
            }
            else
            {
                return new DiscardOpponentCardShot(cardList);
            }
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveHandCard execution, Duel duel)
        {
            var cardList = execution.CardIdList.Select(cardId => { return duel.FindCardDesc(cardId); }).ToList();
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new DiscardMyCardShot(cardList);
            }
            else
            {
                return new DiscardOpponentCardShot(cardList);
            }
        }

        /// <summary>
        /// Draws have two modes, chosen by the duel flag SimpleDrawCard. Without the flag, the
        /// AddMyCardShot or AddEnemyCardShot receives the remaining LibraryCount. With the flag,
        /// the hand-card shots are used and no library count is passed. The opponent's simple path
        /// passes only cardList.Count, and only the opponent's full path carries IsReplaced.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(DrawCard execution, Duel duel)
        {
            var cardList = execution.CardIdList.Select(cardId => { return duel.FindCardDesc(cardId); }).ToList();
            if (!duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                if (execution.PlayerNo == duel.MyPlayerNo)
                {
                    return new AddMyCardShot(cardList, execution.LibraryCount);
                }
                else
                {
                    return new AddEnemyCardShot(cardList, execution.LibraryCount, execution.IsReplaced);
                }
            }
            else
            {
                if (execution.PlayerNo == duel.MyPlayerNo)
                {
                    return new AddMyHandCardShot(cardList, false);
                }
                else
                {
                    return new AddEnemyHandCardShot(cardList.Count, false);
                }
            }
        }

        /// <summary>
        /// The second argument is true when the local player is the winner. The same Winner value
        /// therefore tells each client's shot whether that client won.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(EndDuel execution, Duel duel)
        {
            return new ShowDuelResultShot(execution.Winner, duel.MyPlayerNo == execution.Winner, execution.IsConcede);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(EndWave execution, Duel duel)
        {
            return new EndWaveShot(execution.WaveNumber, execution.IsWinner);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(FinalBlow execution, Duel duel)
        {
            return new FinalBlowShot(execution.PlayerNo);
        }

        /// <summary>
        /// Chooses the movement shot. A character-specific shot replaces the generic
        /// MoveCharacterShot only when IsTriggerUsable is set and the card name matches one of the
        /// listed cases. Every other case, including an unmatched name, falls through to the
        /// generic shot at the end.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(MoveCharacter exec, Duel duel)
        {
            var card = duel.FindCardDesc(exec.CardID);
            if (exec.IsTriggerUsable)
            {
                switch (card.Name)
                {
                    // 비전 이동 예외처리
                    case "Vision":
                    case "VisionUncannyAvengersVision":
                        {
                            // Vision's move can pass over a slot. The signed column and row gaps
                            // between start and target decide whether there is an intermediate
                            // slot.
                            var startSlot = BattlefieldModule.GetSlot(exec.StartSlotEnum);
                            var targetSlot = BattlefieldModule.GetSlot(exec.TargetSlotEnum);
                            Slot middleSlot = null;

                            // Gaps are start minus target. If either gap exceeds 1 in absolute
                            // value, GetRelativeSlot is given minus half of each gap, using
                            // integer division that truncates toward zero. Example: start column
                            // 0, target column 2, same row gives disColumn -2 and disRow 0, so the
                            // offset is (1, 0). A gap of -3 also yields an offset of 1, not 1.5.
                            // When both gaps are at most 1, middleSlot stays null.
                            int disColumn = startSlot.Column - targetSlot.Column;
                            int disRow = startSlot.Row - targetSlot.Row;

                            if (Mathf.Abs(disColumn) > 1 || Mathf.Abs(disRow) > 1)
                            {
                                middleSlot = BattlefieldModule.GetRelativeSlot(startSlot, (int)(-disColumn / 2), (int)(-disRow / 2));
                            }

                            return new VisionMoveCharacterShot(exec, duel, startSlot, targetSlot, middleSlot);
                        }
                    // Rhino and Speed get their own shots, built from the resolved start and
                    // target slots without the middle-slot step.
                    case "RhinoAlekseiMikhailovichSytsevich":
                        {
                            var startSlot = BattlefieldModule.GetSlot(exec.StartSlotEnum);
                            var targetSlot = BattlefieldModule.GetSlot(exec.TargetSlotEnum);

                            return new RhinoMoveCharacterShot(exec, duel, startSlot, targetSlot);
                        }
                    case "SpeedThomasShepherd":
                        {
                            var startSlot = BattlefieldModule.GetSlot(exec.StartSlotEnum);
                            var targetSlot = BattlefieldModule.GetSlot(exec.TargetSlotEnum);

                            return new SpeedMoveCharacterShot(exec, duel, startSlot, targetSlot);
                        }
                        
                }
            }
            // The generic move shot. It is also reached by the specially named characters whenever
            // IsTriggerUsable is false.
            return new MoveCharacterShot(duel, exec.CardID, exec.StartSlotEnum, exec.TargetSlotEnum, exec.IsMessaging, exec.GetResourceCount);
        }
        
        /// <summary>
        /// Parallel variant of SetCharacterGradient. Returns null if the ExhaustedPresentation data
        /// is missing. The group name includes the card's controller, so one player's gradient
        /// shots share a PlayParallel group while the two players' groups stay separate.
        /// </summary>
        [ShotAttribute]
        ZenviRen.Presentation.PresentationShotBase OnHandle(SetCharacterGradientParallel execution, Duel duel)
        {
            var data = CardDataRepository.GetTriggerPresentationData("ExhaustedPresentation");
            if (data == null)
            {
                return null;
            }

            PlayerNo playerNo = duel.GetController(execution.CardID);
            return new SetCharacterGradientShot(data, execution.CardID, execution.GradientType, execution.IsTurnOn) { ShotGroupName = $"ExhaustedCharacter{playerNo}", ShotGroupType = ZenviRen.Presentation.ShotGroupType.PlayParallel };
        }

        /// <summary>
        /// Builds the same gradient shot but without a group name or group type. It is also skipped
        /// when the ExhaustedPresentation data is absent.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterGradient execution, Duel duel)
        {
            var data = CardDataRepository.GetTriggerPresentationData("ExhaustedPresentation");
            if (data == null)
            {
                return null;
            }

            return new SetCharacterGradientShot(data, execution.CardID, execution.GradientType, execution.IsTurnOn);
        }

        /// <summary>
        /// PlayCutscene carries a dialogue key. The Now variant below takes no dialogue key but
        /// otherwise passes the same fields.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(PlayCutscene execution, Duel duel)
        {
            return new PlayCutsceneShot(execution.Type, execution.DialogueKey, execution.JsonString, execution.Parameters);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(PlayCutsceneNow execution, Duel duel)
        {
            return new PlayCutsceneNowShot(execution.Type, execution.JsonString, execution.Parameters);
        }
        
        [ShotAttribute]
        PresentationShotBase OnHandle(RecoverSnapshot execution, Duel duel)
        {
            return new RecoverSnapshotShot(duel, execution.MyPlayerSnapshotResult, execution.OpponentPlayerSnapshotResult, execution.BattlefieldSnapshotResult, execution.DuelValueSnapshotResult);
        }

        /// <summary>
        /// RemoveCharacter and KnockOutCharacter map to the same shot with the third argument true,
        /// so both kinds of removal share one presentation path.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveCharacter execution, Duel duel)
        {
            return new RemoveCharacterShot(execution.CardId, execution.SlotEnum, true);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(KnockOutCharacter execution, Duel duel)
        {
            return new RemoveCharacterShot(execution.CardId, execution.SlotEnum, true);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveCondition execution, Duel duel)
        {
            return new RemoveConditionShot(execution.CardId, execution.ConditionId);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveUsedZoneCard execution, Duel duel)
        {
            return new RemoveUsedZoneCardShot(execution.PlayerNo, execution.CardId);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterBaseAtk execution, Duel duel)
        {
            return new SetCharacterBaseAtkShot(execution.CardId, execution.BaseAtk);
        }

        /// <summary>
        /// SetCharacterAtk reuses SetCharacterBaseAtkShot through its three-argument constructor,
        /// passing the modified attack alongside the resulting attack.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterAtk execution, Duel duel)
        {
            return new SetCharacterBaseAtkShot(execution.CardId, execution.Atk, execution.ModifiedAtk);
        }

        /// <summary>
        /// The card description is resolved so the shot receives the card itself. IsPresentation is
        /// forwarded to the shot rather than checked here, unlike handlers that return null on a
        /// similar flag.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterController execution, Duel duel)
        {
            var card = duel.FindCardDesc(execution.CardId);

            return new SetCharacterControllerShot(card, execution.NewController, execution.IsPresentation);
        }

        /// <summary>
        /// This handler and the two below return null when HasShot is false. SetCharacterMaxHp
        /// produces SetCharacterHPbyTriggerShot from ResultHp rather than a max-HP shot of its own.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterHp execution, Duel duel)
        {
            if (!execution.HasShot)
                return null;

            return new SetCharacterHpShot(execution.CardId, execution.ResultHp, execution.ModifiedHp, execution.HasFloatingMessage);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterBaseHp execution, Duel duel)
        {
            if (!execution.HasShot)
                return null;

            return new SetCharacterBaseHpShot(execution.CardId, execution.BaseHp);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterMaxHp execution, Duel duel)
        {
            if (!execution.HasShot)
                return null;

            return new SetCharacterHPbyTriggerShot(execution.CardId, execution.ResultHp);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetCondition execution, Duel duel)
        {
            return new SetConditionShot(duel, execution.TargetCardId, execution.Condition);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetPlayerCondition execution, Duel duel)
        {
            return new SetPlayerConditionShot(execution.PlayerNo);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetAreaCondition execution, Duel duel)
        {
            return new SetAreaConditionShot(duel, execution.Condition);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetDuelFlag execution, Duel duel)
        {
            return new SetDuelFlagShot(execution.Flag, execution.Value);
        }

        /// <summary>
        /// Differs from SetDuelFlag above only in that the queue shot also receives the duel.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetDuelFlagQueue execution, Duel duel)
        {
            return new SetDuelFlagQueueShot(duel, execution.Flag, execution.Value);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderMaxHp execution, Duel duel)
        {
            return new SetLeaderMaxHpbyTriggerShot(execution.PlayerNo, execution.ResultHp);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderHideHp execution, Duel duel)
        {
            return new SetLeaderHideHpShot(execution.PlayerNo, execution.Active);
        }

        /// <summary>
        /// Leader HP change from a leader ability. The presentation leader is looked up from
        /// BattlefieldModule, and every such shot goes into the fixed group
        /// SetLeaderMaxHpByLeaderAblity with PlayParallel.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderMaxHpByLeaderAblity execution, Duel duel)
        {
            var leader = BattlefieldModule.GetLeader(execution.PlayerNo);

            return new SetLeaderMaxHpByLeaderAblityShot(execution.PlayerNo, execution.ResultHp, execution.AdditionalHp, leader) { ShotGroupName = "SetLeaderMaxHpByLeaderAblity", ShotGroupType = ZenviRen.Presentation.ShotGroupType.PlayParallel };
        }

        /// <summary>
        /// Picks a shot per phase. DrawPhase passes whether the phase belongs to the local player.
        /// EveryTurnTriggerPhase gets the battlefield radar duration from presentation data, or 0
        /// when DisableTurnAnnouncement is set. MainPhase is passed 0. All other phases go to the
        /// generic SetPhaseShot with the execution's own Delay.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetPhase execution, Duel duel)
        {
            switch (execution.Phase)
            {
                case Phase.DrawPhase:
                    return new SetDrawPhaseShot(execution.PlayerNo, duel.MyPlayerNo == execution.PlayerNo);
                case Phase.EveryTurnTriggerPhase:
                    float duration = 0;
                    if (!duel.HasFlag(DuelFlag.DisableTurnAnnouncement))
                    {
                        duration = PresentationDataRepository.Data.BattlefieldRadar.Duration;
                    }
                    return new SetEveryTurnTrigerPhaseShot(execution.PlayerNo, duration);
                case Phase.MainPhase:
                    return new SetMainPhaseShot(execution.PlayerNo, 0);
                default:
                    return new SetPhaseShot(execution.PlayerNo, execution.Phase, execution.Delay);
            }
        }

        /// <summary>
        /// The turn announcement is suppressed if either DisableTurnAnnouncement or DisableTurnHud
        /// is set. SetTurnSide below uses the same rule and also passes whether the new side is the
        /// local player.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetTurn execution, Duel duel)
        {
            bool disableTurnAnnoucement = duel.HasFlag(DuelFlag.DisableTurnAnnouncement) || duel.HasFlag(DuelFlag.DisableTurnHud);
            return new SetTurnShot(execution.Turn, disableTurnAnnoucement);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetTurnSide execution, Duel duel)
        {            
            bool disableTurnAnnoucement = duel.HasFlag(DuelFlag.DisableTurnAnnouncement) || duel.HasFlag(DuelFlag.DisableTurnHud);
            return new SetTurnSideShot(execution.PlayerNo, execution.PlayerNo == duel.MyPlayerNo, disableTurnAnnoucement);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SlotMatch execution, Duel duel)
        {
            // P1 and P2 values are passed in fixed player order, not relative to the local player;
            // the shot gets the duel to sort that out.
            return new SlotMatchShot(duel, execution.P1Matched, execution.P2Matched, execution.P1Danger, execution.P2Danger); ;
        }

        /// <summary>
        /// UseActionCard and UseActionCardFromLibrary build identical shots, so where the card came
        /// from does not change the presentation.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(UseActionCard execution, Duel duel)
        {
            var card = duel.FindCardDesc(execution.CardId);
            return new UseActionCardShot(duel, execution.PlayerNo, card, execution.IsResuable, execution.IsShowCenter);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(UseActionCardFromLibrary execution, Duel duel)
        {
            var card = duel.FindCardDesc(execution.CardId);
            return new UseActionCardShot(duel, execution.PlayerNo, card, execution.IsResuable, execution.IsShowCenter);
        }


        #region Script Execution

        /// <summary>
        /// Mirrors the DrawCard logic with script shot types, including the same SimpleDrawCard
        /// switch. The opponent's full path takes no IsReplaced argument here.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(DrawCardScript execution, Duel duel)
        {
            var cardList = execution.CardIdList.Select(duel.FindCardDesc).ToList();
            if (!duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                if (execution.PlayerNo == duel.MyPlayerNo)
                {
                    return new AddMyCardShotScript(cardList, execution.LibraryCount);
                }
                else
                {
                    return new AddEnemyCardShotScript(cardList, execution.LibraryCount);
                }
            }
            else
            {
                if (execution.PlayerNo == duel.MyPlayerNo)
                {
                    return new AddMyHandCardShot(cardList, false);
                }
                else
                {
                    return new AddEnemyHandCardShot(cardList.Count, false);
                }
            }
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLibraryTopScript execution, Duel duel)
        {
            return new SetLibraryTopShotScript();
        }

        /// <summary>
        /// A script recruit uses the regular RecruitCharacterShot only when the card is not a
        /// token, comes from hand, and is not a quick recruit; that path passes 0 resources and the
        /// script's Option. Tokens, recruits not from hand, and quick recruits use
        /// RecruitCharacterScriptShot, which takes the quick flag and wave order instead.
        /// </summary>
        [ShotAttribute]
        ZenviRen.Presentation.PresentationShotBase OnHandle(RecruitCharacterScript execution, Duel duel)
        {
            var card = duel.FindCardDesc(execution.CardId);

            if (!card.IsToken && execution.IsOnHand && !execution.IsQuickRecruit)
            {
                return new RecruitCharacterShot(duel, card.Controller, execution.SlotEnum, card, 0, execution.Option);
            }
            else
            {
                return new RecruitCharacterScriptShot(duel, execution.SlotEnum, card, execution.IsQuickRecruit, execution.WaveOrder);
            }
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetRecruitOption execution, Duel duel)
        {
            return new SetRecruitOptionShot(execution.SlotEnum, execution.Option, execution.IsCharacter);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ShowMissionStartPopup execution, Duel duel)
        {
            return new ShowMissionStartPopupShot();
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(StartWave execution, Duel duel)
        {
            return new StartWaveShot(execution.MissionText, execution.StageNumberText, execution.WaveNumber);
        }
        /// <summary>
        /// Notice count update. haveEnterTriggerCard tells the shot whether the card has any
        /// EnterTheBattlefield trigger in the duel's trigger table, looked up by card name.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(UpdateNoticeCount execution, Duel duel)
        {
            var card = execution.Card;

            // Stays false when Card is null or the table returns no trigger list for the card's
            // name.
            bool haveEnterTriggerCard = false;
            if (card != null)
            {
                List<TriggerData> triggerDatas = duel.TriggerTable.GetTriggerDatas(card.Name);
                if (triggerDatas != null)
                {
                    foreach (TriggerData triggerData in triggerDatas)
                    {
                        // The OR-assignment keeps the flag true once any trigger matches, so order
                        // and duplicates in the list do not matter. For example, triggers [other,
                        // EnterTheBattlefield, other] yield true.
                        haveEnterTriggerCard |= (triggerData.Trigger == TriggerType.EnterTheBattlefield);
                    }
                }
            }

            return new UpdateNoticeShot(execution.PlayerNo, execution.SlotEnum, execution.NoticeCount, card, haveEnterTriggerCard, execution.Option);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(UpdateRecruitNoticeCount execution, Duel duel)
        {
            // The cast selects the UpdateNoticeCount overload above, so recruit notices use the
            // same trigger scan and shot.
            return OnHandle(execution as UpdateNoticeCount, duel);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(UpdateSlotLock execution, Duel duel)
        {
            return new UpdateSlotLockShot(execution.SlotEnum, execution.IsLocked);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(DropCosmicCube execution, Duel duel)
        {
            return new DropCosmicCubeShot(execution.SlotEnum, execution.State, execution.ShardCount, execution.CreateImmediately);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(DropLoot execution, Duel duel)
        {
            return new DropLootShot(execution.PlayerNo, execution.SlotEnum, execution.LootId, execution.ItemCount);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(RecoverLoot execution, Duel duel)
        {
            return new RecoverLootShot(execution.SlotEnum, execution.LootId, execution.ItemCount);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(ConsumeLoot execution, Duel duel)
        {
            return new ConsumeLootShot(execution.PlayerNo, execution.SlotEnum, execution.LootId, execution.ItemCount);
        }

        /// <summary>
        /// Only IsPresentation true yields a shot; otherwise the count change is not shown.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCosmicCubeConditionCount execution, Duel duel)
        {
            if (execution.IsPresentation)
            {
                return new SetCosmicCubeConditionCountShot(execution.SlotEnum, execution.Count);
            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(UpdateWaveProgress execution, Duel duel)
        {
            // All three progress values are converted to strings here, so the shot receives text
            // rather than numbers.
            return new UpdateWaveShot(execution.TurnProgress.ToString(), execution.ClearProgress.ToString(), execution.FailedProgress.ToString());
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveAreaCondition execution, Duel duel)
        {
            return new RemoveAreaConditionShot(duel, execution.ConditionId);
        }

        /// <summary>
        /// A leader HP change is shown only when IsPresentation is set. IsRecoveryEffect selects
        /// the recovery shot, and both variants get the same Hp and Damage values.
        /// </summary>
        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderHp execution, Duel duel)
        {
            if (execution.IsPresentation)
            {
                if (execution.IsRecoveryEffect)
                {
                    return new SetLeaderHpRecoveryShot(execution.PlayerNo, execution.Hp, execution.Damage);
                }
                return new SetLeaderHpShot(execution.PlayerNo, execution.Hp, execution.Damage);
            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderHpByChallengePenalty execution, Duel duel)
        {
            return new SetLeaderHpByChallengePenaltyShot(execution.PlayerNo, execution.Hp, execution.Penalty);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetPlayerResourceCount execution, Duel duel)
        {
            return new SetPlayerResourceCountShot(execution.PlayerNo, execution.ResultResourceCount, execution.ChangeResourceCount, execution.FromSlotEnum, execution.IsMuteGetResourceVoice);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetPlayerMaxResourceCount execution, Duel duel)
        {
            return new SetPlayerMaxResourceCountShot(execution.PlayerNo, execution.ResourceMaxCount);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SwapCharacter execution, Duel duel)
        {
            return new SwapCharacterShot(execution.StartCardId, execution.EndCardId, execution.StartSlotEnum, execution.EndSlotEnum);
        }
        
        [ShotAttribute]
        ZenviRen.Presentation.PresentationShotBase OnHandle(SetSynergy execution, Duel duel)
        {
            // Every synergy shot joins the fixed group SetSynergy with PlayParallel.
            return new SetSynergyShot(execution.CardId, execution.SynergyCount, execution.PlayerNo, execution.CollectionTeam, execution.IsIncrease) { ShotGroupName = "SetSynergy", ShotGroupType = ZenviRen.Presentation.ShotGroupType.PlayParallel };
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(BriefingMissionInfo execution, Duel duel)
        {
            return new BriefingMissionInfoShot(execution.briefingText, execution.briefingTextKey, execution.isStart);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(EnhanceAttackAndHpExecution execution, Duel duel)
        {
            return new EnhanceAttackAndHpShot(execution.CardId, execution.HpEnhance, execution.AttackEnhance);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ChangeLeader execution, Duel duel)
        {
            // isEnemyLeader is true when the player is not the local one. The shot is skipped
            // entirely when HasShot is false.
            var isEnemyLeader = execution.PlayerNo != duel.MyPlayerNo;
            if (execution.HasShot)
            {
                return new ChangeLeaderShot(execution.PlayerNo, execution.LeaderName, isEnemyLeader, execution.LeaderDescKey);
            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(AddPresentationDurationScript execution, Duel duel)
        {
            return new AddPresentationDurationShot(execution.duration);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SpawnLeader execution, Duel duel)
        {
            return new SpawnLeaderShot(execution.playerNo);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(SetSlotEffectScript execution, Duel duel)
        {
            return new SetSlotEffectShot(execution.SlotEnums, execution.SlotFloorEffect);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ShowEffectScript execution, Duel duel)
        {
            return new ShowEffectShot(execution.EffectName);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(HideEffectScript execution, Duel duel)
        {
            return new HideEffectShot(execution.EffectName);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetBillboardEffectScript execution, Duel duel)
        {
            return new SetBillboardEffectShot(execution.SlotEnum, execution.EffectName);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetObjectiveController execution, Duel duel)
        {
            return new SetObjectiveControllerShot(execution.type, execution.textKey, execution.text, execution.isShow);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ChangeBackGoundImg execution, Duel duel)
        {
            return new ChangeBackGroundImgShot(execution.BgName);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(DebugOutScript execution, Duel duel)
        {
            return new DebugOutShot(execution.DebugString);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ReportFunnel execution, Duel duel)
        {
            return new ReportFunnelShot(execution.FunnelInfo);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(SetSlotCondition execution, Duel duel)
        {
            return new SetSlotConditionShot(execution.SlotEnum, execution.SlotCondition);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveSlotCondition execution, Duel duel)
        {
            return new RemoveSlotConditionShot(execution.SlotEnum, execution.ConditionId);
        }
        
        [ShotAttribute]
        PresentationShotBase OnHandle(BlockAnotherActionScript execution, Duel duel)
        {
            return new BlockAnotherActionShot();
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SweepBattlefield execution, Duel duel)
        {
            return new SweepBattlefieldShot(duel, execution.PlayerNo, execution.SlotResourcePair);
        }
        
        [ShotAttribute]
        PresentationShotBase OnHandle(PlayCharacterHitEffect execution, Duel duel)
        {
            // Collects the presentation slots of targets whose type is Slot or Character, in
            // target order, and drops every other target type. Both kept types are expected to
            // carry a SlotEnum, because .Value on an empty nullable throws
            // InvalidOperationException.
            List<Slot> slotList = new List<Slot>();
            foreach (TargetInfo targetInfo in execution.Targets)
            {
                if (targetInfo.TargetType == TargetInfo.Type.Slot || targetInfo.TargetType == TargetInfo.Type.Character)
                {
                    slotList.Add(BattlefieldModule.GetSlot(targetInfo.SlotEnum.Value));
                }
            }

            return new PlayCharacterHitEffectShot(slotList);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(TriggerExecution execution, Duel duel)
        {
            // Returns null in every case. The same holds for HandCardTriggerUIExecution,
            // DebugInfoExecution, SendTriggerEventCardInfo, ActionCardTauntExecution and
            // SetStackCosmicExplosionValue, so these executions have a handler but never produce a
            // shot.
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(StartTurnTimer execution, Duel duel)
        {
            // Whether it is the local player's turn is read from duel.TurnSide when the shot is
            // built, not taken from the execution.
            return new StartTurnTimerShot(duel.MyPlayerNo == duel.TurnSide, execution.TurnTime);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RestartTurnTimer execution, Duel duel)
        {
            // 내 턴에 대한 타이머만 보여준다.
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                // The shot still compares the turn side with the local player. A restart for the
                // local player while the opponent holds the turn therefore passes false.
                return new RestartTurnTimerShot(duel.MyPlayerNo == duel.TurnSide, execution.TimeLeft);
            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(CustomizeBattleLineAttack execution, Duel duel)
        {
            return new CustomizeBattleLineAttackShot(execution.UseLeaderPopup, execution.UseGroupPanel, execution.UseSideCutIn, execution.UseLastCutIn, execution.Active);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetCustomPresentation execution, Duel duel)
        {
            return new SetCustomPresentationShot(execution.PresentationType, duel);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderIgnoreDamage execution, Duel duel)
        {
            if (execution.IsPresentation)
            {

            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetLeaderIgnoreConsumeResource execution, Duel duel)
        {
            if (execution.IsPresentation)
            {

            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetHandCardCost execution, Duel duel)
        {
            return new SetHandCardCostShot(execution.PlayerNo, execution.CardId, execution.Cost);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetAreaConditionEffectCharacter execution, Duel duel)
        {
            return new SetAreaConditionEffectCharacterShot(execution.ConditionId, execution.CardId, execution.IsAdd);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ConditionTriggerExecution execution, Duel duel)
        {
            // A condition trigger without a source card name gets no shot. Otherwise the
            // TriggerShotFactory module, found through GameSystem.FindModule, builds the shot from
            // the execution and duel.
            if (string.IsNullOrEmpty(execution.SourceCardName))
                return null;

            var triggerShotFactory = GameSystem.FindModule<TriggerShotFactory>();
            return triggerShotFactory.CreateShot(execution, duel);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(HandCardCardAvailableUIExecution execution, Duel duel)
        {
            // A source id of -1 means no source card, so null is returned. The cast to
            // HandCardUIExecution selects that TriggerShotFactory overload.
            if (execution.SourceCardId == -1)
                return null;

            var triggerShotFactory = GameSystem.FindModule<TriggerShotFactory>();
            return triggerShotFactory.CreateShot(execution as HandCardUIExecution, duel);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(HandCardTriggerUIExecution execution, Duel duel)
        {
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(DebugInfoExecution execution, Duel duel)
        {
            return null;
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(TransformCharacter execution, Duel duel)
        {
            // The target slot is looked up by character id; if BattlefieldModule finds none, the
            // transform gets no shot. The new card description and both plain and modified attack
            // and HP go to the shot.
            Slot targetSlot = BattlefieldModule.GetSlot(execution.TargetCharacterId);
            if (targetSlot == null)
                return null;

            return new TransformCharacterTriggerShot(targetSlot, duel.FindCardDesc(execution.TransformCardId), execution.Attack, execution.ModifeidAttack, execution.Hp, execution.ModifeidHp);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveLibraryCard execution, Duel duel)
        {
            // IsShot gates the shot; the removed card is resolved to its description only when a
            // shot is built.
            if (execution.IsShot)
            {
                return new RemoveLibraryCardShot(execution.PlayerNo, duel.FindCardDesc(execution.CardId));
            }
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RecoverHandWhenUseCardActionFail execution, Duel duel)
        {
            // The card description is resolved here, so the shot receives the card itself rather
            // than its id.
            var card = duel.FindCardDesc(execution.CardId);
            return new RecoverHandWhenUseCardActionFailShot(execution.PlayerNo, card);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SendTriggerEventCardInfo execution, Duel duel)
        {
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(FireColumnSlots execution, Duel duel)
        {
            // Fires down one column. All SlotEnum values are enumerated to collect every slot in
            // execution.Column that currently holds a character. The slots are then ordered by
            // distance from a starting slot, so the nearest character comes first.
            List<Slot> slots = new List<Slot>();
            foreach (SlotEnum slotEnum in System.Enum.GetValues(typeof(SlotEnum)))
            {
                Slot slot = BattlefieldModule.GetSlot(slotEnum);
                if (slot.Column == execution.Column && slot.Character != null)
                {
                    slots.Add(slot);
                }
            }

            //첫 시작칸은 상대본진이다.
            int startSlotIndex = execution.Column;
            // The start index is the column itself when Reverse is set; otherwise 9 is added. For
            // example, column 2 gives index 11 going forward and index 2 in reverse. The slot at
            // that index becomes the origin.
            if (false == execution.Reverse)
                startSlotIndex += 9;

            Slot originSlot = BattlefieldModule.GetSlotBySlotIndex(startSlotIndex);

            System.Comparison<Slot> sorting = delegate (Slot x, Slot y)
            {
                // Squared Euclidean distance in column and row units; no square root is needed
                // because only the order matters. Example: with the origin at row 0, characters at
                // rows 1 and 3 of the same column score 1 and 9, so row 1 sorts first.
                float xDist = Mathf.Pow(Mathf.Abs(originSlot.Column - x.Column), 2) + Mathf.Pow(Mathf.Abs(originSlot.Row - x.Row), 2);
                float yDist = Mathf.Pow(Mathf.Abs(originSlot.Column - y.Column), 2) + Mathf.Pow(Mathf.Abs(originSlot.Row - y.Row), 2);

                if (xDist < yDist)
                    return -1;
                else if (xDist > yDist)
                    return 1;

                return 0;
            };

            // List.Sort is unstable, so slots at equal distance may come out in either order.
            slots.Sort(sorting);

            var data = CardDataRepository.GetTriggerPresentationData("GhostRiderJohnathonBlaze");

            // The GhostRiderJohnathonBlaze data is passed with a null second argument, along with
            // the sorted slots, the origin and the direction flag.
            return new GhostRiderTriggerShot(data, null, slots, originSlot, execution.Reverse);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(PlayLeaderHitScript execution, Duel duel)
        {
            return new PlayLeaderHitShot(execution.PlayerNo);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ShowTriggerBattleLogByIndex execution, Duel duel)
        {
            return new ShowTriggerBattleLogByIndexShot(execution.CardName, execution.Index);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ExileAfterKnockOut exec, Duel duel)
        {
            // ShowPresentation false skips the shot before any card lookup is made.
            if (!exec.ShowPresentation)
                return null;

            var card = duel.FindCardDesc(exec.CardId);

            return new ExileAfterKnockOutShot(card);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(LeaderDamagedPresentation exec, Duel duel)
        {
            // Both leaders are looked up first. Only the name Nightmare yields a shot, taking the
            // target's opponent as the first leader and the damaged leader second. Any other name
            // returns null.
            var targetLeader = BattlefieldModule.GetLeader(exec.TargetPlayerNo);
            var oppLeader = BattlefieldModule.GetLeader(exec.TargetPlayerNo.GetOppositePlayerNo());

            var presentationName = exec.PresentationName;
            switch (presentationName)
            {
                case "Nightmare":
                    var data = CardDataRepository.GetTriggerPresentationData("NightmareSetLeaderHpHalf");

                    return new NightmareSetLeaderHpHalfTriggerShot(data, oppLeader, targetLeader);
            }

            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetAIPanelty exec, Duel duel)
        {
            return new SetAIPaneltyShot();
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RecordBattleLineAttackDuelLog exec, Duel duel)
        {
            // isMyLeader compares against BattlefieldModule.MyPlayerNo rather than
            // duel.MyPlayerNo; the discard log below does the same.
            bool isMyLeader = BattlefieldModule.MyPlayerNo == exec.PlayerNo;
            return new RecordBattleLineAttackDuelLogShot(exec.PlayerNo, isMyLeader, exec.CardNameList, exec.Damage);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RecordDiscardDuelLog exec, Duel duel)
        {
            bool isMyLeader = BattlefieldModule.MyPlayerNo == exec.PlayerNo;
            return new RecordDiscardDuelLogShot(exec.PlayerNo, isMyLeader, exec.CardNameList, exec.IsVisualized);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(DirectLeaderAttack execution, Duel duel)
        {
            // isLeft is true when the attacking player equals the local player.
            bool isLeft = execution.PlayerNo == duel.MyPlayerNo;


            return new DirectLeaderAttackShot(execution.CombatPerSlotLeaderResult, isLeft);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(ShowOpponentLeader execution, Duel duel)
        {
            return new ShowOpponentLeaderShot();
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(OpenInfinityRewardPopup execution, Duel duel)
        {
            return new OpenInfinityRewardPopupShot(execution.StageId);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(ShowOpponentInitialDraw execution, Duel duel)
        {
            // The opponent's opening hand is read from the duel's player state when the shot is
            // built, not from the execution: both the hand's card list and the library size.
            // SimpleDrawCard picks the count-only hand shot over AddEnemyCardShot, as in DrawCard.
            var playerNo = duel.MyPlayerNo.GetOppositePlayerNo();
            var player = duel.GetPlayer(playerNo);
            var cardList = player.GetHand().GetCardList();
            var libraryCount = player.GetLibrary().Count;

            if (!duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                return new AddEnemyCardShot(cardList, libraryCount, false);
            }
            return new AddEnemyHandCardShot(cardList.Count, false);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(InitializeHandCardExecution execution, Duel duel)
        {
            // The local opening hand: ids are resolved in order, and SimpleDrawCard chooses the
            // plain hand shot over InitializeHandCardExecutionShot.
            var cardIdList = execution.CardIdList;
            var cardList = new List<CardDesc>();
            foreach (var id in cardIdList)
            {
                cardList.Add(duel.FindCardDesc(id));
            }

            if (!duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                return new InitializeHandCardExecutionShot(cardList);
            }
            return new AddMyHandCardShot(cardList, false);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(SetCharacterStandbyMark execution, Duel duel)
        {
            // The standby mark needs both the StandbyPresentation data and the card's slot in the
            // duel's battlefield, and returns null if either is missing.
            var data = CardDataRepository.GetTriggerPresentationData("StandbyPresentation");
            if (data == null)
                return null;

            var slot = duel.Battlefield.FindSlot(execution.CardId);
            if (slot == null)
                return null;

            // The duel slot's SlotEnum is mapped to the BattlefieldModule slot, and isMy compares
            // that slot's PlayerNo with the local player.
            var cacheSlot = BattlefieldModule.GetSlot(slot.SlotEnum);
            var isMy = duel.MyPlayerNo == slot.PlayerNo;

            return new SetCharacterStandbyMarkShot(data, cacheSlot, execution.CardId, execution.IsSet, isMy);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(ShowWaitOpponent execution, Duel duel)
        {
            return new ShowWaitOpponentShot();
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(DisableWaitOpponent execution, Duel duel)
        {
            return new DisableWaitOpponentShot();
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetCardWheel execution, Duel duel)
        {
            var cardIdList = execution.CardIdList;
            var cardDescList = new List<CardDesc>();
            foreach (var id in cardIdList)
            {
                // Ids that do not resolve to a card description are skipped, so the wheel can
                // receive fewer cards than there are ids.
                var desc = duel.FindCardDesc(id);
                if (desc != null)
                {
                    cardDescList.Add(desc);
                }
            }
            return new SetCardWheelShot(execution.Player, cardDescList);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(RemoveCharacterFromCardWheel execution, Duel duel)
        {
            return new RemoveCharacterFromCardWheelShot(execution.PlayerNo, execution.CardName);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(CombatEachOther execution, Duel duel)
        {
            // CombatShotFactory builds the each-other combat shot; no battle log is set here,
            // unlike CombatCharacter.
            return CombatShotFactory.CreateEachOtherShot(execution.AttackResult);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SlotMachineCombat execution, Duel duel)
        {
            // Both the current turn side and the local player are passed, leaving the comparison
            // to the shot.
            return new SlotMachineCombatShot(duel.TurnSide, duel.MyPlayerNo, execution.CombatResultList);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(StartSlotMachineTimer execution, Duel duel)
        {
            return new StartSlotMachineTimerShot(execution.PlayerNo, execution.Time, execution.ShowTimer, execution.StopAction);
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ActionCardTauntExecution execution, Duel duel)
        {
            return null;
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(SendDirectLeaderAttackTargetSlotEnums execution, Duel duel)
        {
            // Maps the attacking player's target slot enums to presentation slots in order and
            // builds the energy light-down shot with that player's leader. isLeft is true for the
            // local player.
            var mySlotEnumList = execution.SlotEnums;
            var myLeader = BattlefieldModule.GetLeader(execution.PlayerNo);

            var mySlotList = new List<Slot>();

            bool isLeft = duel.MyPlayerNo == execution.PlayerNo;

            foreach (var myslotEnum in mySlotEnumList)
            {
                mySlotList.Add(BattlefieldModule.GetSlot(myslotEnum));
            }
            // Writes a static flag shared through the DirectLeaderAttackShot type. The write
            // happens when this handler runs, not when the returned shot plays.
            DirectLeaderAttackShot.IsRight = false;
            
            return new CommonEnergyLightDownShot(myLeader, mySlotList, isLeft);
        }
        
        [ShotAttribute]
        PresentationShotBase OnHandle(UnsetPlayerFlag execution, Duel duel)
        {
            return new UnsetPlayerFlagShot(execution.PlayerNo, execution.Flag);
        }
        [ShotAttribute]
        PresentationShotBase OnHandle(AddCardToLibraryFromUsedZone execution, Duel duel)
        {
            // ShowPresentation gates the shot; the card ids are passed to it unresolved, together
            // with the duel.
            if (execution.ShowPresentation)
            {
                return new AddCardToLibraryFromUsedZoneShot(duel, execution.PlayerNo, execution.CardIds);
            }

            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(SetStackCosmicExplosionValue execution, Duel duel)
        {
            return null;
        }

        [ShotAttribute]
        PresentationShotBase OnHandle(ShowRibbonMessageScript execution, Duel duel)
        {
            return new ShowRibbonMessageShot(execution.Text);
        }

        #endregion
    }
}
