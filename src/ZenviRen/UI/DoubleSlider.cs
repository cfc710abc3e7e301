/*
 * Turns a standard Slider into a two-handle range picker. The base slider takes pointer input,
 * while leftSlider and rightSlider are non-interactive displays of the two ends. On pointer down,
 * the `target` field picks the handle nearer the touch. OnChangeValue then copies every base value
 * change into that handle, and Update keeps the left handle at least 1 below the right one. Both
 * handles get the base slider's min and max in Awake, so all three share one range.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    public class DoubleSlider : Slider
    {
        public Slider leftSlider;
        public Slider rightSlider;

        /// <summary>
        /// The handle that base-slider moves currently drive; null means none. OnPointerUp and
        /// Initialize set it back to null.
        /// </summary>
        private Slider target;

        public float LeftValue { get { return leftSlider.value; } set { leftSlider.value = value; } }
        public float RightValue { get { return rightSlider.value; } set { rightSlider.value = value; } }
        protected override void Awake()
        {
            base.Awake();

            leftSlider.interactable = false;
            leftSlider.minValue = minValue;
            leftSlider.maxValue = maxValue;

            rightSlider.interactable = false;
            rightSlider.minValue = minValue;
            rightSlider.maxValue = maxValue;

            onValueChanged.AddListener(OnChangeValue);
            leftSlider.onValueChanged.AddListener(OnLeftValueChanged);
            rightSlider.onValueChanged.AddListener(OnRightValueChanged);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            // Distance from the touch to each handle. For example, with left at 20, right at 60
            // and a press at 50, lv is 30 and rv is 10, so the right handle jumps to 50.
            float lv = Mathf.Abs(leftSlider.value - value);
            float rv = Mathf.Abs(rightSlider.value - value);

            if (lv < rv)
            {
                target = leftSlider;

                leftSlider.value = value;
            }
            else if (rv < lv)
            {
                target = rightSlider;

                rightSlider.value = value;
            }
            else
            {
                // On an equal distance, a press at or below the left handle takes the left one.
                // With left 20, right 60 and a press at 40, both distances are 20, so the right
                // handle is chosen.
                if (value <= leftSlider.value)
                {
                    target = leftSlider;

                    leftSlider.value = value;
                }
                else
                {
                    target = rightSlider;

                    rightSlider.value = value;
                }
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            target = null;
        }

        void Update()
        {
            if (target == null)
                return;

            // Only the dragged handle is pushed back, keeping a gap of 1. With right at 50,
            // dragging left to 55 resets left to 49.
            if (leftSlider.value >= rightSlider.value)
            {
                if (target == leftSlider)
                {
                    leftSlider.value = rightSlider.value - 1f;
                }
                else
                {
                    rightSlider.value = leftSlider.value + 1f;
                }
            }
        }

        public void Initialize(float leftValue = -1f, float rightValue = -1f)
        {
            // -1 works as "leave unchanged", so -1 itself can't be set as a handle value through
            // this method.
            if (leftValue != -1f) LeftValue = leftValue;
            if (rightValue != -1f) RightValue = rightValue;
            // Setting LeftValue or RightValue fires the handle listeners, and these set `target`
            // when it is null. Clearing it afterwards keeps the next base-value change from moving
            // a handle.
            target = null;
        }

        void OnChangeValue(float value)
        {
            if (target == null)
                return;

            // Mirrors the base slider into the selected handle. With no target, the handles stay
            // where they are.
            target.value = value;
        }

        void OnLeftValueChanged(float value)
        {
            if (target != null)
                return;

            // A handle change while no target is set, such as a code-side assignment, makes that
            // handle the target.
            target = leftSlider;
        }

        void OnRightValueChanged(float value)
        {
            if (target != null)
                return;

            target = rightSlider;
        }
    }
}
