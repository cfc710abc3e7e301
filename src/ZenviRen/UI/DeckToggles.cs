/*
 * Drives the deck selection toggles for a duel. The right-hand group holds the numbered deck
 * toggles, and two extra toggles cover a mode deck and a recent deck. All toggles are collected
 * into one list in DeckToggleInit. Each toggle's listener records the new index and dispatches a
 * SelectDeckCall, and it plays a sound unless muteSound is set. InitDeckToggle sets the labels and
 * enables deck toggles by count, without selecting any. SetDeckToggleIndex then turns one on and
 * dispatches SelectDeckCall itself.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
    public class DeckToggles : MVUIPartBehaviour
    {
        [SceneObject("./DeckToggle_Mode/Text")] private Text modeToggleText;
        [SceneObject("./DeckToggle_Recent/Text")] private Text recentToggleText;
        [SceneObject("./DeckToggleGroup_Right")] private Transform deckToggleGroup;
        [SceneObject("./DeckToggle_Mode")] private Toggle modeToggle;
        [SceneObject("./DeckToggle_Recent")] private Toggle recentToggle;

        public class InitDeckToggle : MessageBase
        {
            public EvtaRel.Duel.DuelType DuelType;
            public int DeckCount;
            public bool EnableRecent;
            public bool EnableMode;
        }
        public class SetDeckToggleIndex : MessageBase
        {
            public int Index;
            public bool MuteSound;
        }
        public class SelectDeckCall : MessageBase
        {
            public int Index;
            public bool PlayLeaderVoice;
        }

        /// <summary>
        /// These indices match the positions at which DeckToggleInit appends the mode and recent
        /// toggles only when the right-hand group holds exactly five toggles.
        /// </summary>
        private const int MODE_DECK_INDEX = 5;
        private const int RECENT_DECK_INDEX = 6;

        /// <summary>
        /// Shared by all listeners. Each listener compares against it so that turning on an already
        /// current toggle dispatches nothing.
        /// </summary>
        private int currentDeckIndex;
        private bool muteSound;
        /// <summary>
        /// Indexed by currentDeckIndex. Group toggles come first in the order
        /// GetComponentsInChildren returns, followed by the mode toggle and then the recent toggle.
        /// </summary>
        private List<Toggle> toggles;

        protected override void Awake()
        {
            base.Awake();
            DeckToggleInit();
        }

        [Handler]
        private void Handler(InitDeckToggle msg)
        {
            // Muted for the whole setup. Turning toggles off does not dispatch anyway, because
            // every listener ignores false.
            muteSound = true;
            var key = string.Format("Text/DuelTypeNameUpper/{0}", msg.DuelType);
            modeToggleText.SetTextTranslator(key);
            recentToggleText.SetTextTranslator("Text/DeckToggles/Recent");

            var toggles = deckToggleGroup.GetComponentsInChildren<Toggle>();
            foreach (var toggle in toggles)
            {
                var siblingIndex = toggle.transform.GetSiblingIndex();
                // Toggles at a sibling index below DeckCount are enabled. For example, a DeckCount
                // of 3 enables siblings 0, 1 and 2.
                var enable = siblingIndex < msg.DeckCount;
                toggle.interactable = enable;
                toggle.isOn = false;
            }
            modeToggle.interactable = msg.EnableMode;
            recentToggle.interactable = msg.EnableRecent;
            
            muteSound = false;
        }

        [Handler]
        private void Handler(SetDeckToggleIndex msg)
        {
            muteSound = msg.MuteSound;
            // While the mode toggle is interactable, the requested index is ignored and the mode
            // deck is chosen.
            currentDeckIndex = !modeToggle.interactable ? msg.Index : MODE_DECK_INDEX;
            // currentDeckIndex is set first, so the listener fired here sees no change and does
            // not dispatch or play a sound.
            toggles[currentDeckIndex].isOn = true;
            // This dispatch runs even when the index did not change. It leaves PlayLeaderVoice at
            // false.
            new SelectDeckCall() { Index = currentDeckIndex }.Dispatch();
            muteSound = false;
        }

        private void DeckToggleInit()
        {
            toggles = new List<Toggle>();

            var deckToggles = deckToggleGroup.GetComponentsInChildren<Toggle>();
            foreach (var deckToggle in deckToggles)
            {
                deckToggle.onValueChanged.AddListener((isOn) =>
                {
                    // The sibling index within the right-hand group is used as the deck index.
                    var siblingIndex = deckToggle.transform.GetSiblingIndex();
                    if (isOn && currentDeckIndex != siblingIndex)
                    {
                        currentDeckIndex = siblingIndex;
                        new SelectDeckCall()
                        {
                            Index = currentDeckIndex,
                            PlayLeaderVoice = !muteSound,
                        }.Dispatch();
                        if (!muteSound)
                            SoundModule.PlayUISound(UISound.CheckboxUp, deckToggle.gameObject);
                    }
                });
                toggles.Add(deckToggle);
            }

            modeToggle.onValueChanged.AddListener((isOn) =>
            {
                // Turning the toggle off, or turning on the mode deck when it is already current,
                // dispatches nothing.
                if (!isOn || currentDeckIndex == MODE_DECK_INDEX)
                    return;

                currentDeckIndex = MODE_DECK_INDEX;
                new SelectDeckCall()
                {
                    Index = currentDeckIndex,
                    PlayLeaderVoice = !muteSound,
                }.Dispatch();
                if (!muteSound)
                    SoundModule.PlayUISound(UISound.CheckboxUp, modeToggle.gameObject);
            });
            toggles.Add(modeToggle);

            recentToggle.onValueChanged.AddListener((isOn) =>
            {
                // Same rule as the mode toggle, applied to the recent deck.
                if (!isOn || currentDeckIndex == RECENT_DECK_INDEX)
                    return;

                currentDeckIndex = RECENT_DECK_INDEX;
                new SelectDeckCall()
                {
                    Index = currentDeckIndex,
                    PlayLeaderVoice = !muteSound
                }.Dispatch();
                if(!muteSound)
                    SoundModule.PlayUISound(UISound.CheckboxUp, recentToggle.gameObject);
            });
            toggles.Add(recentToggle);
        }
    }
}
