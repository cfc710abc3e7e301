using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class Leader
    {
        /// <summary>
        /// Where a speech bubble of the leader is held.
        /// </summary>
        public enum SpeechLocation
        {
            Normal,
            AllOutAttack,
        }

        /// <summary>
        /// The moments a leader speaks at; each has its voice type.
        /// </summary>
        public enum SpeechType
        {
            StartOfTurn,
            MatchWin,
            AttackMove,
            FinishingAttack,
            UsingActionCard,
            FirstShard,
            ShardObtainA,
            ShardObtainB,
            ShardObtainC,
            MaximumShards,
            InsufficientShards,
            CardSwitch,
            /// <summary>
            /// The leader's line as an all-out attack focuses on it, alive or knocked out.
            /// </summary>
            FOCUS_ALL_OUT_ATTACK,
            FOCUS_DEAD_ALL_OUT_ATTACK,
        }

        /// <summary>
        /// Which leader a speech is for, seen from the local player; My, SELF and Opp, You,
        /// OPPONENT are other names of Me and Opponent.
        /// </summary>
        public enum SpeechTarget
        {
            Me,
            Opponent,
            Both,
            My = Me,
            Opp = Opponent,
            You = Opponent,
            SELF = Me,
            OPPONENT = Opponent,
        }

        public partial class LeaderNormalSpeech
        {
            public SpeechType SpeechType;
            public SpeechTarget SpeechTarget;
            public string LeaderName;
            public float Duration;
            public SpeechBubbleType BubbleType = SpeechBubbleType.Talk;
            /// <summary>
            /// The voice line to use; -1 lets the voice table pick one.
            /// </summary>
            public int SpeechIndex;
        }

        public partial class LeaderCutsceneSpeech
        {
            public SpeechTarget SpeechTarget;
            public string LeaderName;
            /// <summary>
            /// Gives the words when the bubble opens.
            /// </summary>
            public Func<string> SpeechFunc;
            public float Duration;
            public SpeechBubbleType BubbleType = SpeechBubbleType.Talk;
        }

        public partial class HideLeaderCutsceneSpeech
        {
            public SpeechTarget SpeechTarget;
        }

        [SerializeField] int defaultSortingOrder;

        RectTransform billboardTransform;
        RectTransform figureTransform;
        RectTransform rearEffectLayer;
        Image figureImage;
        Camera gameCamera;
        DuelModule _duelModule;

        LeaderData data;
        string leaderDesc;

        Vector3 initialPosition;
        Vector3 figureOffsetPosition;
        Vector3 figureOffscreenPosition;

        PlayableDirectorHelper turnEffectTimeline;
        ParticleSystem turnLensEffect;
        GameObject frontEffect;
        GameObject backEffect;

        SpeechBubble speechBubble;
        readonly Dictionary<SpeechLocation, GameObject> bubbleHolderDictionary = new Dictionary<SpeechLocation, GameObject>();
        LeaderNormalSpeech lastNormalSpeechMsg;
        LeaderCutsceneSpeech lastCursceneSpeechMsg;
        Sequence speakingSequence;
        bool isCutsceneSpeech;
        bool isSpeakingInQueue;
        /// <summary>
        /// The last line played for each voice type, so the next one can differ.
        /// </summary>
        readonly Dictionary<string, int> voiceRecordCache = new Dictionary<string, int>();
    }
}
