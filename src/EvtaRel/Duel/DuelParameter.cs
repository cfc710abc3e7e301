using System;
using System.Collections.Generic;
using EvtaRel.Duel.AI;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Everything a duel is built from: its type and stage, the local player's seat, and per
    /// player (index 0 Player1, index 1 Player2) the leader, HP, deck, AI mode and starting
    /// resource.
    /// </summary>
    public class DuelParameter : ICloneable
    {
        public DuelParameter(DuelType type, PlayerNo myPlayerNo, Leader[] leaders, int[] hps, int[] maxHps, DeckInfo[] deckInfos,
            AIMode[] aiModes, AIScore[] aiScores, int aiPenaltyStat, int[] initialPlayerResources, int initialFieldResource,
            List<int> turnTimeTable, bool isDebugUsable)
        {
            Type = type;
            MyPlayerNo = myPlayerNo;
            Leaders = leaders;
            Hps = hps;
            MaxHps = maxHps;
            DeckInfos = deckInfos;
            AIModes = aiModes;
            AIScores = aiScores;
            AIPenaltyStat = aiPenaltyStat;
            InitialPlayerResources = initialPlayerResources;
            InitialFieldResource = initialFieldResource;
            TurnTimeTable = turnTimeTable;
            IsDebugUsable = isDebugUsable;
        }

        public DuelType Type;
        public int stageID;
        public PlayerNo MyPlayerNo;
        public Leader[] Leaders;
        public int[] Hps;
        public int[] MaxHps;
        public DeckInfo[] DeckInfos;
        public AIMode[] AIModes;
        public AIScore[] AIScores;
        public int AIPenaltyStat;
        public int[] InitialPlayerResources;
        public int InitialFieldResource;
        public List<int> TurnTimeTable;
        public bool IsDebugUsable;

        /// <summary>
        /// Seeds the duel's shuffles and picks. Null seeds from the clock, and the duel keeps that seed here.
        /// </summary>
        public int? RandomSeed;

        public DeckInfo GetDeckInfo(PlayerNo playerNo)
        {
            return DeckInfos[(int)playerNo];
        }

        public object Clone()
        {
            var clone = (DuelParameter)MemberwiseClone();
            clone.Leaders = (Leader[])Leaders.Clone();
            clone.Hps = (int[])Hps.Clone();
            clone.MaxHps = (int[])MaxHps.Clone();
            clone.DeckInfos = (DeckInfo[])DeckInfos.Clone();
            clone.AIModes = (AIMode[])AIModes.Clone();
            clone.AIScores = AIScores == null ? null : (AIScore[])AIScores.Clone();
            clone.InitialPlayerResources = (int[])InitialPlayerResources.Clone();
            clone.TurnTimeTable = TurnTimeTable == null ? null : new List<int>(TurnTimeTable);
            return clone;
        }
    }
}
