/*
 * Turns a set of child UI toggles into an int bitmask in which bit i mirrors the i-th toggle, and
 * stops the set from ending up fully off. Awake gathers the toggles after the CreateToggles hook
 * and gives each one a sound listener, a refill listener and a lock listener, so every toggle
 * change runs both guards again. MuteSound is shared state that silences the click sound while
 * code, not the user, flips toggles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
    public abstract class CardFilterGroup : MVUIPartBehaviour
    {
        public abstract FilterType FilterType { get; }
        public bool MuteSound = false;

        protected List<Toggle> toggleList = new List<Toggle>();
        [SerializeField] protected bool allOffToOn = true;
        [SerializeField] protected bool disallowAllOff = true;

        /// <summary>
        /// True when the list is empty.
        /// </summary>
        public virtual bool IsAllOn
        {
            get
            {
                foreach (var toggle in toggleList)
                {
                    if (!toggle.isOn)
                        return false;
                }
                return true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            CreateToggles();
            
            // Includes inactive children. The list order follows the hierarchy and decides which
            // bit each toggle owns.
            toggleList = new List<Toggle>(GetComponentsInChildren<Toggle>(true));
            toggleList.ForEach(toggle =>
            {
                toggle.onValueChanged.AddListener(PlaySingleToggleSound);
                toggle.onValueChanged.AddListener(AllOffToOn);
                toggle.onValueChanged.AddListener(DisallowAllOff);
            });
        }

        protected virtual void CreateToggles()
        {
        }

        public virtual void Initialize()
        {
            toggleList.ForEach(toggle =>
            {
                toggle.isOn = true;
            });
        }

        /// <summary>
        /// Example: toggles on, off, on give 0b101 = 5. C# wraps shift counts past 31, so only the
        /// first 32 toggles get distinct bits.
        /// </summary>
        public virtual int GetFilter()
        {
            int filter = 0x0;
            for (int i = 0; i < toggleList.Count; ++i)
            {
                if (toggleList[i].isOn)
                    filter |= (1 << i);
            }

            return filter;
        }
        public virtual void SetFilter(int filter)
        {
            // A zero mask is ignored, so the toggles stay as they were instead of all turning off.
            if (filter == 0)
                return;

            for (int i = 0; i < toggleList.Count; ++i)
                toggleList[i].isOn = ((filter & (1 << i)) > 0);
        }

        private void AllOffToOn(bool isOn)
        {
            if (!allOffToOn)
                return;

            int offCount = 0;
            toggleList.ForEach(toggle =>
            {
                if (!toggle.isOn)
                    ++offCount;
            });

            if (offCount != toggleList.Count)
                return;

            // Every toggle is off, so the coroutine turns them all back on during the next frame
            // rather than inside this change callback.
            StartCoroutine(ToggleAllOn());
        }
        private void DisallowAllOff(bool isOn)
        {
            if (!disallowAllOff)
                return;

            int onCount = 0;
            Toggle onToggle = null;
            // Clears any earlier lock first. Then, if exactly one toggle is on, that toggle is
            // made non-interactable so the user cannot switch it off.
            toggleList.ForEach(toggle =>
            {
                toggle.interactable = true;
                if (toggle.isOn)
                {
                    ++onCount;
                    onToggle = toggle;
                }
            });

            if (onCount == 1)
                onToggle.interactable = false;
        }

        private IEnumerator ToggleAllOn()
        {
            yield return null;

            // Each isOn change fires the listeners again. Muting keeps this bulk change from
            // playing one sound per toggle.
            MuteSound = true;
            toggleList.ForEach(toggle =>
            {
                toggle.isOn = true;
            });
            MuteSound = false;
        }

        protected virtual void PlaySingleToggleSound(bool isOn)
        {
            if (MuteSound)
                return;

            SoundModule.PlayToggleSound(isOn);
        }
    }
}
