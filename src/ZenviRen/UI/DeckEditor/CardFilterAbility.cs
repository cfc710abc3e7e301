/*
 * Provides the ability-tag filter. It makes one toggle per AbilityTag from a hidden sample and
 * labels each with its translated text, or with the raw key if no translation exists. It reports
 * the ability toggles as a bitmask. A separate select-type toggle reflects whether every ability
 * is on: switching it on turns all of them on, and switching it off leaves only the first one on.
 * isStopOnValueChanged is raised whenever code sets toggles, so neither handler reacts to those
 * changes.
 */
namespace ZenviRen.UI.DeckEditor
{
    using EvtaRel.Data;
    using static ZenviRen.Data.DB;
    using Melvezo;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardFilterAbility : CardFilterGroup
    {
        [SceneObject("./ToggleItem_Sample")]
        private Toggle toggleItemSample;

        [SceneObject("./ToggleGroup")]
        private ToggleGroup toggleGroup;

        [SceneObject("./ToggleSelectType")]
        private Toggle toggleSelectType;

        /// <summary>
        /// While set, both value-changed handlers return at once, so setting toggles from code does
        /// not start a chain of updates.
        /// </summary>
        private bool isStopOnValueChanged;

        /// <summary>
        /// Every AbilityTag value needs an entry here, because CreateToggles indexes this map and
        /// throws KeyNotFoundException for a missing tag.
        /// </summary>
        private Dictionary<AbilityTag, string> localizedByAbility = new Dictionary<AbilityTag, string>
        {
            { AbilityTag.None, "AbilityTag/None" },
            { AbilityTag.AttackOnEntered, "AbilityTag/AttackOnEntered" },
            { AbilityTag.MultiAttackOnEntered, "AbilityTag/MultiAttackOnEntered" },
            { AbilityTag.AttackOnTurnEnded, "AbilityTag/AttackOnTurnEnded" },
            { AbilityTag.AbilityOnTurnEnded, "AbilityTag/AbilityOnTurnEnded" },
            { AbilityTag.DenialOnEntered, "AbilityTag/DenialOnEntered" },
            { AbilityTag.MultiDenialOnEntered, "AbilityTag/MultiDenialOnEntered" },
            { AbilityTag.Etc, "AbilityTag/Etc" },
            { AbilityTag.AttackOnKnockOut, "AbilityTag/AttackOnKnockOut" },
            { AbilityTag.AbilityOnKnockOut, "AbilityTag/AbilityOnKnockOut" },
            { AbilityTag.EnhanceCharacter, "AbilityTag/EnhanceCharacter" },
            { AbilityTag.CallReinforcement, "AbilityTag/CallReinforcement" },
            { AbilityTag.Transform, "AbilityTag/Transform" },
        };

        public override FilterType FilterType
        {
            get
            {
                return FilterType.Ability;
            }
        }

        public override bool IsAllOn
        {
            get
            {
                // True when no toggle is off, which also holds for an empty list.
                return this.toggleList.FindAll(x => !x.isOn).Count == 0;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Taking out the master and sample toggles leaves only ability toggles in toggleList,
            // so only they count for IsAllOn and the filter bits.
            this.toggleList.Remove(this.toggleSelectType);

            this.toggleList.Remove(this.toggleItemSample);
            this.toggleItemSample.SetActive(false);
            this.toggleSelectType.onValueChanged.RemoveAllListeners();
            this.toggleSelectType.onValueChanged.AddListener(this.OnValueChangedSelectType);
        }

        protected override void CreateToggles()
        {
            var values = Enum.GetValues(typeof(AbilityTag)).Cast<AbilityTag>();

            foreach (AbilityTag value in values)
            {
                var toggle = Instantiate(this.toggleItemSample, this.toggleGroup.transform);
                toggle.SetActive(true);
                toggle.onValueChanged.AddListener(this.OnValueChangedAbility);

                string localizeKey = this.localizedByAbility[value];

                if (LocalizationDataRepository.Contains(localizeKey))
                {
                    toggle.transform.FindChildByName<Text>("Text_Type").text =
                        LocalizationDataRepository.TranslateText(localizeKey);
                }
                else
                {
                    toggle.transform.FindChildByName<Text>("Text_Type").text = localizeKey;
                }
            }
        }

        public override void Initialize()
        {
            this.isStopOnValueChanged = true;

            // Done under the guard so that turning the master on does not also run its
            // all-on/all-off logic.
            this.toggleList.ForEach(x => { x.isOn = true; });
            this.toggleSelectType.isOn = true;

            this.isStopOnValueChanged = false;
        }

        public override int GetFilter()
        {
            int result = 0;

            for (int i = 0; i < this.toggleList.Count; i++)
            {
                if (this.toggleList[i].isOn)
                {
                    // Bit i stands for toggleList[i]; for example, toggles 0 and 2 on give 1 | 4 =
                    // 5.
                    result |= 1 << i;
                }
            }

            return result;
        }

        public override void SetFilter(int filter)
        {
            // Zero is treated as no stored filter and leaves the toggles as they are.
            if (filter == 0)
            {
                return;
            }

            this.isStopOnValueChanged = true;

            for (int i = 0; i < this.toggleList.Count; i++)
            {
                // Filter 5 turns toggles 0 and 2 on and all others off.
                this.toggleList[i].isOn = (filter & 1 << i) > 0;
            }

            this.toggleSelectType.isOn = this.IsAllOn;

            this.isStopOnValueChanged = false;
        }

        private void OnValueChangedSelectType(bool value)
        {
            if (this.isStopOnValueChanged)
            {
                return;
            }

            ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);
            // One click sound plays for the master, and MuteSound stays set during the mass change
            // so per-toggle sounds that check it stay quiet.
            this.MuteSound = true;

            this.isStopOnValueChanged = true;

            if (value)
            {
                this.toggleList.ForEach(x => { x.isOn = true; });
            }
            else
            {
                this.toggleList.ForEach(x => { x.isOn = false; });
                // Turning the master off keeps the first toggle on, so GetFilter then returns 1
                // rather than an empty mask.
                this.toggleList[0].isOn = true;
            }

            this.isStopOnValueChanged = false;
            this.MuteSound = false;
        }

        private void OnValueChangedAbility(bool value)
        {
            if (this.isStopOnValueChanged)
            {
                return;
            }

            this.isStopOnValueChanged = true;
            // Keeps the master in step with the ability toggles; the guard stops the master's own
            // handler from then switching all of them.
            this.toggleSelectType.isOn = this.IsAllOn;
            this.isStopOnValueChanged = false;
        }
    }
}
