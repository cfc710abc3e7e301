/*
 * Battle mode selection panel. Each mode's start button dispatches its BattleMessage request. On
 * Initialize, cards for locked modes are moved to the end of the content list, and then every
 * BattleContentsItem slides in, one after another.
 */
using ZenviRen.Protocol;
using ZenviRen.UI.Battle;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Battle
{
    public class BattleContentsSelect : MVUIPartBehaviour
    {
        [SceneObject("./Content")]
        Transform content;
        [SceneObject("./SpecialMission/StartButton")]
        Button specialMissionButton;
        [SceneObject("./RandomPVP/StartButton")]
        Button randomPVPButton;
        [SceneObject("./Challenge/StartButton")]
        Button challengeButton;
        [SceneObject("./AIPractice/StartButton")]
        Button aiPracticeButton;
        [SceneObject("./RankPVP")]
        RankPVPButton rankPVPButton;
        [SceneObject("./AdvancedArena")]
        ArenaButton arenaButton;
        /// <summary>
        /// Seconds between the start of one item's slide and the next.
        /// </summary>
        public float delay = 0.4f;
        protected override void Awake()
        {
            base.Awake();

            specialMissionButton.onClick.AddListener(() => new BattleMessage.GoSpecialMission().Dispatch());
            randomPVPButton.onClick.AddListener(() => new BattleMessage.GoRandomPVP().Dispatch());
            aiPracticeButton.onClick.AddListener(() => new BattleMessage.GoAIPractice().Dispatch());
            challengeButton.onClick.AddListener(() => new BattleMessage.GoChallenge().Dispatch());
        }

        #region Handler
        [Handler]
        void OnHandler(Initialize msg)
        {
            var challengeUnlock = msg.ChallengeUnlock;
            var randomPvpUnlock = msg.RandomPVPUnlock;

            if (challengeUnlock == false)
            {
                // Setting the sibling index to childCount - 1 moves the card's container last.
                // This relies on the container being a direct child of content. Among locked
                // cards, whichever is moved later ends up further down.
                challengeButton.transform.parent.SetSiblingIndex(content.childCount - 1);
            }
            if (randomPvpUnlock == false)
            {
                randomPVPButton.transform.parent.SetSiblingIndex(content.childCount - 1);
            }
            // Reads the state ArenaButton set from its own InitializeArenaButton. If that message
            // has not arrived yet, State is None and the card is moved last.
            if (arenaButton.State != ArenaButton.ArenaState.Unlock)
            {
                arenaButton.transform.parent.SetSiblingIndex(content.childCount - 1);
            }
            if (rankPVPButton.State != RankPVPButton.RankPVPState.Unlock)
            {
                rankPVPButton.transform.parent.SetSiblingIndex(content.childCount - 1);
            }

            Play();
        }

        [Button]
        void Play()
        {
            // Items come back in hierarchy order, so the reordered, locked cards animate last.
            // With delay 0.4 the items start at 0, 0.4, 0.8 seconds and so on.
            var items = content.GetComponentsInChildren<BattleContentsItem>();
            int i = 0;
            foreach (var item in items)
            {
                item.PlayTween(i * delay);
                i++;
            }
        }

        #endregion
        public class Initialize : MessageBase
        {
            public bool RandomPVPUnlock;
            public bool ChallengeUnlock;
        }

    }
}
