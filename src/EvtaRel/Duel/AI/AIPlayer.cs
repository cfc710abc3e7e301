/*
 * Keeps the state the duel holds for a computer-controlled side: a table of scoring weights keyed
 * by ScoreCase, recruit options keyed by card name, a recruit count, and a wave deck read at a
 * stored index. The plain AIPlayer constructor starts with no options, a count of 1 and no wave
 * deck. The JSON constructor restores every persisted field. Rememberance is excluded from JSON,
 * so both constructors start it empty and only Clone carries it across. Clone deep-copies the
 * options and the wave deck but hands the same AIScore instance to the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaRel.Duel.AI
{
    /// <summary>
    /// Weights the AI gives each part of a duel's state when it scores a position.
    /// </summary>
    public class AIScore
    {
        [JsonConstructor]
        public AIScore(Dictionary<ScoreCase, float> weights)
        {
            // A null table from JSON becomes an empty dictionary, so Get can always call
            // TryGetValue.
            Weights = weights ?? new Dictionary<ScoreCase, float>();
        }

        [JsonProperty] public Dictionary<ScoreCase, float> Weights { get; private set; }

        public float Get(ScoreCase scoreCase)
        {
            float weight;
            // A case missing from the table weighs 0f, so it adds nothing to a score instead of
            // throwing.
            return Weights.TryGetValue(scoreCase, out weight) ? weight : 0f;
        }
    }

    /// <summary>
    /// The AI side of a player: its mode and scoring, scripted recruit options and counts, the wave
    /// deck it recruits from, and the actions it took last.
    /// </summary>
    public class AIPlayer : ICloneable
    {
        public AIPlayer(PlayerNo playerNo, AIMode aiMode, AIScore aiScore)
        {
            PlayerNo = playerNo;
            AIMode = aiMode;
            AIScore = aiScore;
            RecruitOptions = new Dictionary<string, RecruitOption>();
            // A freshly made AI recruits one card by default; SetAIRecruitCount changes this
            // later.
            RecruitCount = 1;
            Rememberance = new AIActionRememberance();
        }

        [JsonConstructor]
        public AIPlayer(PlayerNo playerNo, AIMode aiMode, AIScore aiScore, Dictionary<string, RecruitOption> recruitOptions,
            int recruitCount, List<WaveDeckData> waveDeck, int waveDeckIndex)
        {
            PlayerNo = playerNo;
            AIMode = aiMode;
            AIScore = aiScore;
            RecruitOptions = recruitOptions ?? new Dictionary<string, RecruitOption>();
            RecruitCount = recruitCount;
            // WaveDeck may stay null, for example in a stage without waves; GetWaveDeckData treats
            // null as used up.
            WaveDeck = waveDeck;
            WaveDeckIndex = waveDeckIndex;
            // Rememberance is not in JSON, so a restored AI starts with an empty action memory.
            Rememberance = new AIActionRememberance();
        }

        [JsonProperty] public PlayerNo PlayerNo { get; private set; }
        [JsonProperty] public AIMode AIMode { get; set; }
        [JsonProperty] public AIScore AIScore { get; set; }
        [JsonProperty] public Dictionary<string, RecruitOption> RecruitOptions { get; private set; }
        [JsonProperty] public int RecruitCount { get; set; }
        [JsonProperty] public List<WaveDeckData> WaveDeck { get; set; }
        [JsonProperty] public int WaveDeckIndex { get; set; }

        [JsonIgnore]
        public AIActionRememberance Rememberance { get; private set; }

        public RecruitOption GetRecruitOption(string cardName)
        {
            RecruitOption option;
            // The null check comes first because Dictionary.TryGetValue throws on a null key; an
            // unknown name also yields null.
            return cardName != null && RecruitOptions.TryGetValue(cardName, out option) ? option : null;
        }

        public void SetRecruitOption(string cardName, RecruitOption option)
        {
            // Replaces any option already stored under the name, and a null option is stored as
            // null; a null cardName throws, because the Dictionary indexer rejects null keys.
            RecruitOptions[cardName] = option;
        }

        public int GetRecruitCount()
        {
            return RecruitCount;
        }

        /// <summary>
        /// The next wave enemy in order, or null when the wave deck is empty or used up.
        /// </summary>
        public WaveDeckData GetWaveDeckData()
        {
            // The index is only read here, never advanced. With 3 entries, indexes 0 to 2 return
            // an entry and index 3 returns null.
            if (WaveDeck == null || WaveDeckIndex >= WaveDeck.Count)
            {
                return null;
            }
            return WaveDeck[WaveDeckIndex];
        }

        public object Clone()
        {
            // Each RecruitOption is cloned so that edits on the copy do not reach this player.
            // AIScore is passed as the same reference, so both players share one weight table.
            var clone = new AIPlayer(PlayerNo, AIMode, AIScore,
                RecruitOptions.ToDictionary(pair => pair.Key, pair => pair.Value == null ? null : (RecruitOption)pair.Value.Clone()),
                RecruitCount, WaveDeck == null ? null : CopyCollection.Clone(WaveDeck) as List<WaveDeckData>, WaveDeckIndex);
            // Needed because the JSON constructor used above always starts a new, empty memory.
            clone.Rememberance = (AIActionRememberance)Rememberance.Clone();
            return clone;
        }
    }
}
