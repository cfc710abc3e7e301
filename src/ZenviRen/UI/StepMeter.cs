using UnityEngine;
using Sirenix.OdinInspector;
using Melvezo;

namespace ZenviRen.UI
{
    /// <summary>
    /// Meter that shows discrete steps. On apply it turns the value into a step index using
    /// interval, activates the transforms of the matching step, and deactivates those of all other
    /// steps.
    /// </summary>
    public class StepMeter : Meter
    {
        [System.Serializable]
        public class StepInfo
        {
            [SerializeField]
            Transform[] items;

            public void UpdateActive(bool active)
            {
                // A step with no item array, or with destroyed entries, is skipped silently.
                if (items == null)
                    return;

                foreach (var trans in items)
                {
                    if (!trans)
                        continue;

                    trans.SetActive(active);
                }
            }
        }

        [SerializeField]
        [ListDrawerSettings(
            OnBeginListElementGUI = "BeginDrawListElement",
            OnEndListElementGUI = "EndDrawListElement")]
        StepInfo[] steps;

        [SerializeField]
        private float interval = 1.0f;


        protected override void OnApply()
        {
            if (steps == null || !IsActive())
                return;

            // Example: ValueMin 0, interval 1, value 2.7 gives index 2. A value below ValueMin
            // gives a negative index, and an index past the array leaves every step inactive.
            var currentIndex = Mathf.FloorToInt((ApplyValue - ValueMin) / interval);

            StepInfo currentStep = null;

            for (var i = 0; i < steps.Length; ++i)
            {
                var step = steps[i];

                if (step == null)
                    continue;

                if (i == currentIndex)
                {
                    currentStep = step;
                    // The matching step is activated only after the loop, so a transform listed in
                    // several steps ends up active when the current step includes it.
                    continue;
                }

                step.UpdateActive(false);
            }

            if (currentStep != null)
            {
                currentStep.UpdateActive(true);
            }
        }
    }
}
