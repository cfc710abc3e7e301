/*
 * Builds read-only information objects that describe the current duel's battlefield. Each
 * BfInformationModule method looks up the DuelModule through Melvezo.GameSystem when it is called
 * and reads its live Duel. It then wraps the requested slot, player, area conditions or AI wave
 * decks in an information object. Nothing is cached between calls, so every result reflects the
 * duel as it is at that moment.
 */
using EvtaRel;
using EvtaRel.Duel;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.BattlefieldInformation
{
    /// <summary>
    /// Snapshot of one AreaCondition, filled by BfInformationModule.GetAreaConditionInformations.
    /// </summary>
    public class AreaConditionInformation
    {
        /// <summary>
        /// Runtime type name of the concrete condition from GetType().ToString(), so it includes
        /// the namespace.
        /// </summary>
        public  readonly string                 Type;
        public  readonly int                    SourceCardId;
        public  readonly int                    ConditionId;
        /// <summary>
        /// readonly only fixes this reference; the contents of the list can still be changed
        /// through it.
        /// </summary>
        public  readonly List<SlotEnum>         Area;
        public  readonly int?                   Duration;
        public  readonly int                    ElapsedTurn;
        public AreaConditionInformation(AreaCondition condition)
        {
            Type         = condition.GetType().ToString();
            SourceCardId = condition.SourceId;
            ConditionId  = condition.ConditionId;
            Area         = condition.Area;
            Duration     = condition.Duration;
            ElapsedTurn  = condition.ElapsedTurn;

        }
    }
    public class BfInformationModule : Melvezo.Module
    {
        /// <summary>
        /// Resolves the DuelModule again on every call, so this only works while a DuelModule with
        /// a Duel is registered.
        /// </summary>
        public SlotInformation GetSlotInformation(SlotEnum slotEnum)
        {
            var                                 duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
            global::EvtaRel.Duel.Duel          duel       = duelModule.Duel;
            Slot                                slot       = duel.Battlefield.GetSlot(slotEnum);

            return new SlotInformation(slot);
        }

        public PlayerInformation GetPlayerInformation(PlayerNo playerNo)
        {
            var duelModule       = Melvezo.GameSystem.FindModule<DuelModule>();
            var player           = duelModule.Duel.GetPlayer(playerNo);
            
            return new PlayerInformation(duelModule.Duel, player);
        }

        /// <summary>
        /// Adds one entry for each condition that ForeachAreaCondition visits, in that order; with
        /// no conditions the result is an empty list rather than null.
        /// </summary>
        public List<AreaConditionInformation> GetAreaConditionInformations()
        {
            var            duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
            Battlefield    battlefield    = duelModule.Duel.Battlefield;
            var            infos          = new List<AreaConditionInformation>();
            battlefield.ForeachAreaCondition(condition =>
            {
                infos.Add(new AreaConditionInformation(condition));
            });

            return infos;
        }
        
        /// <summary>
        /// Reads the wave decks of the AI player for playerNo.
        /// </summary>
        public List<WaveDeckInformation> GetWaveDeckInformation(PlayerNo playerNo)
        {
            var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
            var list       = new List<WaveDeckInformation>();
            var duel       = duelModule.Duel;
            var waveDecks  = duel.GetAIPlayer(playerNo).WaveDeck;
            // A null WaveDeck gives back the empty list created above, so callers never receive
            // null.
            if (waveDecks != null)
            {
                list = waveDecks.Select((waveDeckData) => new WaveDeckInformation(waveDeckData)).ToList();
            }
            return list;
        }
    }

}
