using System.Collections.Generic;
using EvtaRel.Duel;

namespace ZenviRen.StageFactory
{
    /// <summary>
    /// What the steps of a stage's wave file gather for one wave: its number, the enemies of its
    /// deck in order, and its plans by wave turn. WaveFactory.CreateWave makes the wave from it.
    /// </summary>
    public class MissionInstructionData
    {
        public Wave.Number WaveNumber;
        public readonly List<WaveDeckData> WaveDeck = new List<WaveDeckData>();
        public readonly List<KeyValuePair<int, WavePlanList>> WavePlanList = new List<KeyValuePair<int, WavePlanList>>();
    }
}
