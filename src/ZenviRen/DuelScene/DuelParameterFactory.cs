/*
 * Builds the DuelParameter a duel starts from. Both public Create overloads funnel into
 * Create_Internal; the first passes the starting HP array again as max HP, the second takes max HP
 * separately. Create_Internal registers every card of every deck as seen with CardModule, decides
 * whether debug duel actions are allowed, and adds DB.TurnTime before constructing the parameter.
 * GetPlayerHp is a standalone helper that sums a player's HP from its three sources.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;

namespace ZenviRen.DuelScene
{
    public static class DuelParameterFactory
    {
        public static int GetPlayerHp(int baseHp, int playerLevel, int leaderAdditionalHp)
        {
            // A level of zero or below adds nothing and skips the table lookup; any positive level
            // is used directly as the table key, so the table needs an entry for it. E.g. base 30,
            // level bonus 5, leader bonus 2 gives 37.
            int levelHpBonus = playerLevel <= 0 ? 0 : LevelBonusTableData.LevelBonusTable[playerLevel].BonusHp;
            return baseHp + levelHpBonus + leaderAdditionalHp;
        }
        
        public static DuelParameter Create(
            DuelType type,
            PlayerNo myPlayerNo,
            EvtaRel.Duel.Leader[] leaders,
            int[] hps,
            DeckInfo[] deckInfos,
            AIMode[] aiModes,
            AIScore[] aiScores,
            int aiPenaltyStat,
            int[] initialPlayerResources,
            int initialFieldResource)
        {
            // Passing hps twice makes each player start at full health, with max HP equal to
            // starting HP.
            return Create_Internal(type, myPlayerNo, leaders, hps, hps, deckInfos, aiModes, aiScores, aiPenaltyStat, initialPlayerResources, initialFieldResource);
        }
        
        public static DuelParameter Create(
            DuelType type,
            PlayerNo myPlayerNo,
            EvtaRel.Duel.Leader[] leaders,
            int[] hps,
            int[] maxHps,
            DeckInfo[] deckInfos,
            AIMode[] aiModes,
            AIScore[] aiScores,
            int aiPenaltyStat,
            int[] initialPlayerResources,
            int initialFieldResource)
        {
            return Create_Internal(type, myPlayerNo, leaders, hps, maxHps, deckInfos, aiModes, aiScores, aiPenaltyStat, initialPlayerResources, initialFieldResource);
        }

        private static DuelParameter Create_Internal(
            DuelType type,
            PlayerNo myPlayerNo,
            EvtaRel.Duel.Leader[] leaders,
            int[] hps,
            int[] maxHps,
            DeckInfo[] deckInfos,
            AIMode[] aiModes,
            AIScore[] aiScores,
            int aiPenaltyStat,
            int[] initialPlayerResources,
            int initialFieldResource)
        {
            var cardNames = new List<string>();
            // Card names from all decks go into one flat list, duplicates kept, so a single
            // AddSeenCard call covers both players' decks.
            foreach (var deckInfo in deckInfos)
            {
                cardNames.AddRange(deckInfo.Cards.Select(x => x.CardName));
            }
            
            var cardModule = Melvezo.GameSystem.FindModule<CardModule>();
            cardModule.AddSeenCard(cardNames, null);

            // The duel type sets the default, and the feature flag can only widen it: it turns
            // debug actions on but never turns off what the type already allows.
            bool debugUsable = type.IsDebugUsable();
            if (Melvezo.FeatureMatrix.Get("EnableDebugDuelAction") == Melvezo.FeatureOption.Enable)
            {
                debugUsable = true;
            }
            
            return new DuelParameter(type, myPlayerNo, leaders, hps, maxHps, deckInfos, aiModes, aiScores, aiPenaltyStat, initialPlayerResources, initialFieldResource, DB.TurnTime, debugUsable);
        }
    }
}
