/*
 * Provides the card-type filter, in which each toggle stands for a fixed mask: toggle 0 for 7
 * (1|2|4), toggle 1 for 3 and every later toggle for 4. GetFilter ORs the masks of the toggles
 * that are on. SetFilter turns on only the toggles whose mask equals the filter exactly. IsAllOn
 * only asks whether the first toggle is on, and a sound plays only when a toggle is switched on.
 */
namespace ZenviRen.UI.DeckEditor
{
    using ZenviRen.Sound;
    using Melvezo;
    using UnityEngine.UI;

    public class CardFilterCardTypeGroup : CardFilterGroup
    {
        public override FilterType FilterType
        {
            get
            {
                return FilterType.CardType;
            }
        }

        public override bool IsAllOn
        {
            // The first toggle covers all types (mask 7), so it alone decides whether nothing is
            // filtered out.
            get { return this.toggleList[0].isOn; }
        }

        protected override void Awake()
        {
            base.Awake();

            var hlg = this.GetComponentInChildren<HorizontalLayoutGroup>();
            // Disabling and re-enabling the layout group and each item's two fitters, inner text
            // fitter first, marks them for a fresh layout pass. The group is re-enabled last so
            // that it lays out the items at their refitted sizes.
            hlg.enabled = false;

            foreach (var item in this.toggleList)
            {
                var fitter = item.GetComponent<ContentSizeFitter>();
                var fitter2 = item.GetComponentInChildren<Text>().transform.GetComponent<ContentSizeFitter>();

                fitter.enabled = false;
                fitter2.enabled = false;
                fitter2.enabled = true;
                fitter.enabled = true;
            }

            hlg.enabled = true;
        }

        public override void Initialize()
        {
            this.toggleList[0].isOn = true;
        }

        public override int GetFilter()
        {
            int result = 0;

            // For example, toggles 1 and 2 on give 3 | 4 = 7, the same mask as toggle 0 alone.
            for (int i = 0; i < this.toggleList.Count; i++)
            {
                if (this.toggleList[i].isOn)
                {
                    if (i == 0)
                    {
                        result |= 1;
                        result |= 2;
                        result |= 4;
                    }
                    else if (i == 1)
                    {
                        result |= 1;
                        result |= 2;
                    }
                    else
                    {
                        result |= 4;
                    }
                }
            }

            return result;
        }

        public override void SetFilter(int filter)
        {
            if (filter == 0)
            {
                return;
            }

            for (int i = 0; i < this.toggleList.Count; i++)
            {
                int value = 0;

                if (i == 0)
                {
                    value |= 1;
                    value |= 2;
                    value |= 4;
                }
                else if (i == 1)
                {
                    value |= 1;
                    value |= 2;
                }
                else
                {
                    value |= 4;
                }

                // A toggle turns on only on an exact match. A filter of 7 selects toggle 0, 3
                // selects toggle 1, and 4 selects every toggle from index 2 on. A mix such as 5
                // turns all of them off.
                this.toggleList[i].isOn = filter == value;
            }
        }

        protected override void PlaySingleToggleSound(bool isOn)
        {
            if (MuteSound)
            {
                return;
            }

            // Only switching a toggle on plays a sound; switching one off is silent.
            if (isOn)
            {
                SoundModule.PlayToggleSound(true);
            }
        }
    }
}
