using System.Collections.Generic;
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// What every stage row holds: its place, texts, both sides of the duel and the rewards. The
    /// fields are filled from the stage tables; ClearData is the user's progress, set by the
    /// table's manager.
    /// </summary>
    public class StageDataBase
    {
        public int ID;
        public int Number;
        public string TitleKey;
        public string CommentKey;
        public string BattlefieldImage;
        public string PlaylistName;

        /// <summary>
        /// The player's leader and deck for the stage; empty means the player's own.
        /// </summary>
        public string MyLeader;
        public List<string> MyDeck;
        public int MyLife;
        public int MyInitialResource;

        public string OpponentLeader;
        public DeckInfo OpponentDeck;
        public int OpponentLife;
        public int OpponentInitialResource;
        public bool OpponentLeaderSkillUsable;
        public Dictionary<string, string> OpponentLeaderSkillParameter;

        public bool MeFirst;
        public int InitialFieldResource;

        /// <summary>
        /// Reward names of the reward table: the first win, then every later win.
        /// </summary>
        public string FirstWinReward;
        public string RepeatWinReward;

        /// <summary>
        /// Localization keys of the leaders' lines, with the plain text shown when a key has no
        /// translation.
        /// </summary>
        public string StartStageMySpeechKey;
        public string StartStageMySpeech;
        public string StartStageOpponentSpeechKey;
        public string StartStageOpponentSpeech;
        public string WinSpeechKey;
        public string WinSpeech;
        public string LoseSpeechKey;
        public string LoseSpeech;

        [JsonIgnore]
        public StageClearData ClearData { get; protected set; }

        public StageDataBase()
        {
            ClearData = new StageClearData(0);
        }

        /// <summary>
        /// Replaces the parameters of the opponent leader's skill; null keeps the skill's own.
        /// </summary>
        public Dictionary<string, string> GetOpponentLeaderSkillParam()
        {
            return OpponentLeaderSkillParameter;
        }
    }
}
