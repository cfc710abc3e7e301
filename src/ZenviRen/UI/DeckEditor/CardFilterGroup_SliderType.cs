/*
 * Drives the inherited toggle bits from a two-handle range slider, where the mask covers slider
 * values from the left handle up to but not including the right handle. Awake runs the base setup
 * first so toggleList exists. InitSlider then hooks both handles to rebuild the toggles, update
 * the handle labels and play a drag sound, and removes the per-toggle click sound. GetFilter and
 * SetFilter read and write the slider positions, not the toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterGroup_SliderType : CardFilterGroup
    {
        public delegate int IndexToValue(int index);

        [SceneObject("./DoubleSlider")]
        DoubleSlider doubleSlider;
        Text sliderLeftValueText;
        Text sliderRightValueText;

        public FilterType filterType;

        public override FilterType FilterType { get { return filterType; } }

        /// <summary>
        /// Optional map from toggle index to slider value. When it is unset, a toggle's value is
        /// its index plus minValue.
        /// </summary>
        public IndexToValue OnIndexToValue;

        protected override void Awake()
        {
            base.Awake();
            InitSlider();
        }

        protected override void Start()
        {
            UpdateLeftHandleNumberText((int)doubleSlider.LeftValue);
            UpdateRightHandleNumberText((int)doubleSlider.RightValue);
        }

        public override void Initialize()
        {
            base.Initialize();
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;
            doubleSlider.Initialize(-1, -1);
        }
        /// <summary>
        /// The right bound is exclusive: left 2 and right 5 set bits 2, 3 and 4, giving 28.
        /// </summary>
        public override int GetFilter()
        {
            int filter = 0x0;
            for (int i = (int)doubleSlider.LeftValue; i < (int)doubleSlider.RightValue; ++i)
                filter |= (1 << i);

            return filter;
        }
        public override void SetFilter(int filter)
        {
            if (filter == 0)
                return;

            // 초기화
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;

            // Scans from min to max for the first set bit, which becomes the left bound, and then
            // for the first clear bit after it, which becomes the exclusive right bound. If no
            // clear bit follows, the right bound stays at maxValue. Example: mask 28 with range 0
            // to 7 gives left 2 and right 5, which matches GetFilter.
            var isNeedSetLeftValue = true;
            for (int i = (int)doubleSlider.minValue; i <= (int)doubleSlider.maxValue; ++i)
            {
                if (isNeedSetLeftValue)
                {
                    // Left 값 체크
                    if ((filter & (1 << i)) > 0)
                    {
                        isNeedSetLeftValue = false;
                        doubleSlider.LeftValue = i;
                    }
                }
                else
                {
                    // Right 값 체크
                    if ((filter & (1 << i)) == 0x0)
                    {
                        doubleSlider.RightValue = i;
                        break;
                    }
                }
            }
        }

        void InitSlider()
        {
            sliderLeftValueText = doubleSlider.leftSlider.GetComponentInChildren<Text>();
            sliderRightValueText = doubleSlider.rightSlider.GetComponentInChildren<Text>();

            doubleSlider.leftSlider.onValueChanged.AddListener(UpdateToggle);
            doubleSlider.rightSlider.onValueChanged.AddListener(UpdateToggle);

            doubleSlider.leftSlider.onValueChanged.AddListener((float value) =>
            {
                UpdateLeftHandleNumberText((int)value);
            });
            doubleSlider.rightSlider.onValueChanged.AddListener((float value) =>
            {
                UpdateRightHandleNumberText((int)value);
            });

            doubleSlider.leftSlider.onValueChanged.AddListener((float value) =>
            {
                if (!MuteSound)
                    SoundModule.PlayUISound(UISound.Drag, doubleSlider.leftSlider.gameObject);
            });
            doubleSlider.rightSlider.onValueChanged.AddListener((float value) =>
            {
                if (!MuteSound)
                    SoundModule.PlayUISound(UISound.Drag, doubleSlider.leftSlider.gameObject);
            });

            // Slider moves rewrite the toggles, so their click sound is removed and the drag sound
            // above takes its place. This relies on base.Awake having filled toggleList.
            foreach (var toggle in toggleList)
            {
                toggle.onValueChanged.RemoveListener(PlaySingleToggleSound);
            }
        }

        void UpdateToggle(float value_)
        {
            // Clears every toggle, then turns on those whose value lies in [LeftValue,
            // RightValue). Example: with minValue 1, no OnIndexToValue, left 2 and right 4,
            // indices 1 and 2 (values 2 and 3) end up on.
            toggleList.ForEach(toggle =>
            {
                toggle.isOn = false;
            });

            for (var i = 0; i < toggleList.Count; ++i)
            {
                var toggleValue = ToggleIndexToValue(i);

                if (doubleSlider.LeftValue <= toggleValue && toggleValue < doubleSlider.RightValue)
                    toggleList[i].isOn = true;
            }
        }

        void UpdateLeftHandleNumberText(int value)
        {
            // The handle may have no Text child, in which case the label update is skipped.
            if (sliderLeftValueText == null)
                return;

            sliderLeftValueText.CheckDefaultFont().text = value.ToString();
        }
        void UpdateRightHandleNumberText(int value)
        {
            if (sliderRightValueText == null)
                return;

            sliderRightValueText.CheckDefaultFont().text = value.ToString();
        }

        private int ToggleIndexToValue(int index)
        {
            if (OnIndexToValue != null)
                return OnIndexToValue(index);

            return index + (int)doubleSlider.minValue;
        }
    }
}
