/*
 * Level filter backed by a two-handle slider whose range is inclusive at both ends, so the mask
 * has bits LeftValue through RightValue. Each handle move rewrites both handle labels. UpdateText
 * then blanks them when the range is narrow and writes the range into a separate label, and a drag
 * sound plays last. IsAllOn treats the group as unchanged only while the handles sit at the
 * slider's min and max.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.Localization;

namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterLevelGroup : CardFilterGroup
    {
        [SceneObject("./RangeText")]
        Text rangeText;
        [SceneObject("./DoubleSlider")]
        DoubleSlider doubleSlider;
        Text sliderLeftValueText;
        Text sliderRightValueText;

        public override FilterType FilterType { get { return FilterType.Level; } }

        public override bool IsAllOn
        {
            get
            {
                return doubleSlider.LeftValue == doubleSlider.minValue && doubleSlider.RightValue == doubleSlider.maxValue;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            InitSlider();
        }

        protected override void Start()
        {
            // No null check here, so each handle must have a Text child or this line throws.
            sliderLeftValueText.CheckDefaultFont().text = doubleSlider.LeftValue.ToString();
            sliderRightValueText.CheckDefaultFont().text = doubleSlider.RightValue.ToString();
        }

        public override void Initialize()
        {
            // Resets any inherited toggles, then moves both handles to the slider's ends so
            // IsAllOn becomes true.
            base.Initialize();
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;
            doubleSlider.Initialize(-1, -1);
        }
        /// <summary>
        /// Both bounds are inclusive: left 2 and right 5 set bits 2 to 5, giving 60.
        /// </summary>
        public override int GetFilter()
        {
            int filter = 0x0;
            for (int i = (int)doubleSlider.LeftValue; i <= (int)doubleSlider.RightValue; ++i)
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

            // Same scan as the slider-type group, except that the first clear bit after the run
            // ends it at i - 1, which keeps the right bound inclusive. Example: mask 60 with range
            // 1 to 10 gives left 2 and right 5. Bits after the first run are ignored.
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
                        doubleSlider.RightValue = i - 1;
                        break;
                    }
                }
            }

            doubleSlider.Initialize(-1, -1);
        }

        void InitSlider()
        {
            sliderLeftValueText = doubleSlider.leftSlider.GetComponentInChildren<Text>();
            sliderRightValueText = doubleSlider.rightSlider.GetComponentInChildren<Text>();

            doubleSlider.leftSlider.onValueChanged.AddListener((float value) =>
            {
                sliderLeftValueText.CheckDefaultFont().text = value.ToString();
                sliderRightValueText.CheckDefaultFont().text = doubleSlider.RightValue.ToString();
            });
            doubleSlider.rightSlider.onValueChanged.AddListener((float value) =>
            {
                sliderLeftValueText.CheckDefaultFont().text = doubleSlider.LeftValue.ToString();
                sliderRightValueText.CheckDefaultFont().text = value.ToString();
            });

            // These are added after the label listeners, so on the same change the blanking runs
            // last and wins.
            doubleSlider.leftSlider.onValueChanged.AddListener(UpdateText);
            doubleSlider.rightSlider.onValueChanged.AddListener(UpdateText);

            doubleSlider.leftSlider.onValueChanged.AddListener((float value) =>
            {
                if (!MuteSound)
                    SoundModule.PlayUISound(UISound.Drag, null);
            });
            doubleSlider.rightSlider.onValueChanged.AddListener((float value) =>
            {
                if (!MuteSound)
                    SoundModule.PlayUISound(UISound.Drag, null);
            });
        }

        void UpdateText(float value)
        {
            // Example: left 3 and right 6 span 3, which is under 4, so both handle labels are
            // cleared and only the range label shows 3~6.
            if ((doubleSlider.RightValue - doubleSlider.LeftValue) < 4)
            {
                sliderLeftValueText.CheckDefaultFont().text = string.Empty;
                sliderRightValueText.CheckDefaultFont().text = string.Empty;
            }
            rangeText.CheckDefaultFont().text = string.Format("{0}~{1}", doubleSlider.LeftValue, doubleSlider.RightValue);
        }
    }
}
