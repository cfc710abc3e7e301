using System;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The slot-machine duel against the AI, resolved on the client like every PVE duel.
    /// </summary>
    class SlotMachinePveModule : PveModule
    {
        public SlotMachinePveModule()
        {
        }

        public override void CreateDuel(DuelParameter duelParameter)
        {
            var battleConfigData = BattleConfigFactory.CreateBattleConfig(duelParameter.Type, duelParameter.stageID);

            this.Duel = new SlotMachineDuel(duelParameter
                                            , ZenviRen.Data.DB.CardDataRepository
                                            , ZenviRen.Data.DB.TriggerDataRepository
                                            , ZenviRen.Data.DB.SynergyDataRepository
                                            , new CardLevelEnhanceTable(ZenviRen.Data.DB.CardLevelEnhanceDataRepository.EnhanceTable)
                                            , new TurnByCosmicFragmentTable(ZenviRen.Data.DB.CosmicFragmentDropRatioDataRepository.Table)
                                            , battleConfigData);
        }

        /// <summary>
        /// The hands start empty: the machines deal the cards, from the start action on.
        /// </summary>
        public override void StartDuel()
        {
            AddDuelAction(new SlotMachineStartDuel(Duel.MyPlayerNo));
        }

        /// <summary>
        /// Nothing is reported to the server for this duel.
        /// </summary>
        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
