/*
 * Base class for client modules that own a Duel. CreateDuel builds the Duel from duel parameters,
 * the data repositories, enhancement and fragment tables and an optional battle config, while
 * SetDuel injects an existing one. Subclasses decide how actions are applied and how a duel
 * finishes; the shared start path shows the player's opening hand and then submits a start action.
 * The query methods forward to DuelProcessor, DuelCalculator or the battlefield with the current
 * Duel, so Duel must be set before any of them is called.
 */
using System.Collections.Generic;
using Melvezo;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel;
using EvtaRel.Data;
using ZenviRen.DuelScene;
using ZenviRen.Data;
using ZenviRen.Protocol;
using System;
using Slot = EvtaRel.Duel.Slot;
using Character = EvtaRel.Duel.Character;

namespace ZenviRen
{
    /// <summary>
    /// Client에서 듀얼 정보 (EvtaRel.Duel.Duel)에 접근하는 Module에서 상속받아서 만든다.
    /// </summary>
    public abstract class DuelModule : Module
    {
        #region Properties

        public EvtaRel.Duel.Duel Duel { get; protected set; }

        #endregion

        public void SetDuel(EvtaRel.Duel.Duel duel)
        {
            this.Duel = duel;
        }

        #region Public Functions

        /// <summary>
        /// Client에서 듀얼 생성
        /// </summary>
        public virtual void CreateDuel(DuelParameter duelParameter)
        {
            // This is null when battle configs are disabled or no entry matches, and the Duel
            // constructor receives it unchanged.
            var battleConfigData = BattleConfigFactory.CreateBattleConfig(duelParameter.Type, duelParameter.stageID);

            this.Duel = new EvtaRel.Duel.Duel(duelParameter
                                               , ZenviRen.Data.DB.CardDataRepository
                                               , ZenviRen.Data.DB.TriggerDataRepository
                                               , ZenviRen.Data.DB.SynergyDataRepository
                                               , new CardLevelEnhanceTable(ZenviRen.Data.DB.CardLevelEnhanceDataRepository.EnhanceTable)
                                               , new TurnByCosmicFragmentTable(ZenviRen.Data.DB.CosmicFragmentDropRatioDataRepository.Table)
                                               , battleConfigData);
        }
       
        /// <summary>
        /// 듀얼을 시작한다.
        /// </summary>
        public virtual void StartDuel()
        {
            // The arena, event-mode and infinity modules that override this still reach
            // AddStartDuelAction, either directly or through base.StartDuel.
            AddStartDuelAction();
        }

        public virtual bool IsValidAction(IDuelAction action)
        {
            // Subclasses may override this; the default only asks DuelProcessor about the current
            // Duel.
            var result = DuelProcessor.ValidateAction(Duel, action);
            return result;
        }
        #endregion

        #region Abstract Functions

        public abstract void GiveUpDuel();

        #endregion

        public abstract void Finish(PVPResult result, Action success, Action failed);

        public abstract void AddDuelAction(IDuelAction action);

        /// <summary>
        /// 듀얼 시작액션 추가
        /// </summary>
        public void AddStartDuelAction()
        {
            // 듀얼 시작을 위해 Initialize Hand Card를 생성.
            InitializeDrawMyHand();

            // The hand presentation is handed to the interpreter before the start action goes
            // through AddDuelAction.
            var startDuelActionByMe = new DuelActionStartDuel(Duel.MyPlayerNo);
            AddDuelAction(startDuelActionByMe);
        }

        public void InitializeDrawMyHand()
        {
            // Only the local player's hand is read here, and its card ids are wrapped in a single
            // InitializeHandCardExecution.
            var cardIdList = Duel.GetPlayer(Duel.MyPlayerNo).GetHand().CardIdList;

            var executionList = new List<EvtaRel.Duel.Execution.IExecution>();
            executionList.Add(new EvtaRel.Duel.Execution.InitializeHandCardExecution(cardIdList));
            var presentationInterpreter = GameSystem.ModuleManager.Find<PresentationInterpreter>();
            // The null-conditional call skips the presentation when no PresentationInterpreter
            // module is registered; the start action is still submitted.
            presentationInterpreter?.AddPresentation(executionList);
        }

        #region Get Functions

        public List<Slot> GetValidatedSlotList(EvtaRel.PlayerNo pno, int cardId)
        {
            return DuelProcessor.GetValidatedSlotList(Duel, pno, cardId);
        }

        public EnumDictionary<SlotEnum, int> GetRecommendRecruitMatchingSlots(EvtaRel.PlayerNo playerNo, int cardId)
        {
            return DuelCalculator.GetRecommendRecruitMatchingSlots(Duel, playerNo, cardId);
        }

        public List<Slot> GetMovableSlotList(EvtaRel.PlayerNo pno, SlotEnum slotEnum)
        {
            return DuelProcessor.GetMovableSlotList(Duel, pno, slotEnum);
        }

        public bool IsNonTargetingEventCardUsable(EvtaRel.PlayerNo playerNo, int cardId)
        {
            return DuelProcessor.IsNonTargetingEventCardUsable(Duel, playerNo, cardId);
        }

        public bool IsCharacterMovable(EvtaRel.PlayerNo playerNo, SlotEnum slotEnum)
        {
            return DuelProcessor.IsCharacterMovable(Duel, playerNo, slotEnum);
        }

        public List<SlotEnum> GetTargettingFilterEffectRange(EvtaRel.PlayerNo usePlayerNo, SlotEnum mainTarget, int cardId, TriggerData triggerData)
        {
            return DuelProcessor.GetTargettingFilterEffectRange(Duel, usePlayerNo, mainTarget, cardId, triggerData);
        }

        public bool CheckSkipButtonStatus(EvtaRel.PlayerNo playerNo)
        {
            return DuelProcessor.CheckSkipButtonStatus(Duel, playerNo);
        }

        public Character FindCharacter(int cardId)
        {
            return Duel.Battlefield.FindCharacter(cardId);
        }

        #endregion
    }
}
