/*
 * Shows one content panel at a time according to which child toggle is on. Index i pairs the
 * toggle at sibling index i with contents[i]. Turning a toggle on, either through user input or
 * through the SetIndex, SetToggle and SetToggleStatus methods, routes into ChangeContent.
 * ChangeContent hides the previous panel, shows the new one and optionally raises OnSelect. The
 * muteSound flag is set around programmatic calls so that only user-driven changes play the click
 * sound.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Sound;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ToggleContent : MVUIPartBehaviour
    {
        /// <summary>
        /// Raised after the visible content changes, except when the change comes through
        /// SetToggle.
        /// </summary>
        public UnityEvent OnSelect;

        public int CurrentIndex { get { return currentIndex; } }

        /// <summary>
        /// Index of the visible panel. It starts at 0 and is set to 0 again in Awake.
        /// </summary>
        private int currentIndex = 0;
        private Toggle[] toggles;
        /// <summary>
        /// Suppresses the toggle sound while set. Each public method restores it to false before
        /// returning.
        /// </summary>
        private bool muteSound;

        protected override void Awake()
        {
            base.Awake();
            // The listener uses the toggle's sibling index, not its position in this array, to
            // pick the content. The two agree only while every toggle is a direct sibling in
            // order.
            toggles = transform.GetComponentsInChildren<Toggle>();
            foreach (var toggle in toggles)
            {
                toggle.onValueChanged.AddListener((bool isOn) =>
                {
                    var siblingIndex = toggle.transform.GetSiblingIndex();
                    // ChangeContent sets currentIndex before turning the toggle on. When that
                    // change fires this listener again, the check fails and ChangeContent is not
                    // re-entered.
                    if (isOn && currentIndex != siblingIndex)
                    {
                        ChangeContent(siblingIndex);
                    }
                    if (isOn && !muteSound)
                        SoundModule.PlayUISound(UISound.CheckboxUp, toggle.gameObject);
                });
            }

            // All panels start hidden so that only the one picked by the initial ChangeContent(0)
            // is visible.
            foreach (var content in contents)
                content.SetActive(false);

            // The initial selection is made silently.
            muteSound = true;
            ChangeContent(0);
            muteSound = false;
        }

        public void SetIndex(int index, bool muteSound = false)
        {
            this.muteSound = muteSound;
            // Only the upper bound is checked, so a negative index still reaches ChangeContent.
            if (index < toggles.Length)
            {
                ChangeContent(index);
            }
            this.muteSound = false;
        }

        public void SetToggle(int index, bool muteSound = false)
        {
            this.muteSound = muteSound;
            if (index < toggles.Length)
            {
                // Same as SetIndex but without raising OnSelect.
                ChangeContent(index, false);
            }
            this.muteSound = false;
        }

        public void SetToggleStatus(int index, bool isEnable, bool muteSound = false)
        {
            this.muteSound = muteSound;
            if (index < toggles.Length)
            {
                toggles[index].interactable = isEnable;
                // Enabling a toggle also turns it on. Through the listener, that switches the
                // content to this index.
                toggles[index].isOn = isEnable;
            }
            this.muteSound = false;
        }

        private void ChangeContent(int index, bool isInvoke = true)
        {
            // The old panel is hidden before currentIndex moves to the new one.
            contents[currentIndex].SetActive(false);
            currentIndex = index;

            toggles[index].isOn = true;
            var content = contents[index];
            content.SetActive(true);
            if (content.GetComponent<ScrollRect>())
                content.GetComponent<ScrollRect>().verticalNormalizedPosition = 2;
            if (isInvoke)
                OnSelect.Invoke();
        }
    }
}
