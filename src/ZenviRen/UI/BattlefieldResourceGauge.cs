/*
 * Shows a unit's cost as a row of icons plus a zero-padded "current/max" text. Awake wraps each
 * Image under ResourcesSet in a ResourceIcon that starts Locked. SetMax unlocks icons below the
 * new max and locks the rest; SetCurrent clamps to 0..max and tweens an output value, and each
 * frame fills icons below it and empties the others. Every icon state change goes through
 * SetState, which swaps the sprite and may play a one-shot effect on the board. SetCurrent relies
 * on max being set first, since it clamps and loops by it; Init therefore calls SetMax before
 * SetCurrent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using IxmeZa;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.CommonTools;

namespace ZenviRen.UI
{
    /// <summary>
    /// 전장 HUD 유닛 코스트 게이지.
    /// </summary>
    partial class BattlefieldResourceGauge : MonoBehaviour
    {
        /// <summary>
        /// icons is cleared so a second Awake does not add duplicates; icon order follows the
        /// hierarchy order returned by GetComponentsInChildren, and the parent board becomes the
        /// effects' parent.
        /// </summary>
        void Awake()
        {
            resourceText = transform.FindChildByName<Text>("ResourcesText");
            iconGroup = transform.FindChildByName<HorizontalLayoutGroup>("ResourcesSet");
            icons.Clear();

            var board = transform.GetComponentInParent<BattlefieldBoard>();
            var arr = iconGroup.GetComponentsInChildren<Image>();
            foreach (var icon in arr)
                icons.Add(new ResourceIcon(icon, board));
        }

        public void Init()
        {
            SetMax(0);
            SetCurrent(0);
        }

        public void Set(int current, int max)
        {
            if (current == this.current && max == this.max)
                return;

        }

        public void SetCurrent(int value)
        {
            // Example: max 5 and value 8 clamps to 5; an unchanged value starts no tween.
            value = Mathf.Clamp(value, 0, max);
            if (value == current)
                return;

            float durationRate = 0.05F;
            // Duration is 0.05s per unit of change, linear: going from 2 to 6 takes 0.2s.
            var tw = DOTween.To(() => currentOutput, x => { currentOutput = x; }, value, Mathf.Abs(value - current) * durationRate).SetEase(Ease.Linear);

            tw.OnUpdate(() =>
            {
                for (int i = 0; i < max; i++)
                {
                    // Because SetState ignores a repeated state, the refill effect plays only when
                    // an icon actually turns Full.
                    if (i < currentOutput)
                        icons[i].SetState(IconState.Full);
                    else if (i < max)
                    {
                        // Slots already Empty or freshly Unlocked are left alone, so they do not
                        // play the use effect again.
                        if (icons[i].State != IconState.Empty && icons[i].State != IconState.Unlocked)
                            icons[i].SetState(IconState.Empty);
                    }
                    else
                        icons[i].SetState(IconState.Locked);

                    // Rewritten each iteration with two-digit padding, e.g. "03/07".
                    resourceText.CheckDefaultFont().text = string.Format("{0}/{1}",
                        currentOutput.ToString().PadLeft(2, '0'),
                        max.ToString().PadLeft(2, '0'));
                }
            });

            ActiveTweenPool.Instance.Add(this.GetHashCode(), tw);

            // Stored immediately while the tween keeps moving currentOutput.
            current = value;
        }

        public void SetMax(int value)
        {
            if (value == this.max)
                return;

            for (int i = 0; i < icons.Count; i++)
            {
                if (i < value)
                {
                    // Only Locked slots become Unlocked, so Full or Empty slots below the new max
                    // keep their state.
                    if (icons[i].State == IconState.Locked)
                        icons[i].SetState(IconState.Unlocked);
                }
                else
                {
                    if (icons[i].State != IconState.Locked)
                        icons[i].SetState(IconState.Locked);
                }
            }

            // The text pairs the current tweened output with the new max.
            resourceText.CheckDefaultFont().text = string.Format("{0}/{1}",
                currentOutput.ToString().PadLeft(2, '0'),
                value.ToString().PadLeft(2, '0'));

            max = value;
        }

        /// <summary>
        /// Slider helpers; the slider value is truncated to int before use.
        /// </summary>
        public void _Test_SetCurrent(Slider slider)
        {
            int value = (int)slider.value;
            SetCurrent(value);
        }

        public void _Test_SetMax(Slider slider)
        {
            int value = (int)slider.value;
            SetMax(value);
        }

        private partial class ResourceIcon
        {
            public ResourceIcon(Image image, BattlefieldBoard board_)
            {
                this.image = image;
                board = board_;
                // Forced so the Locked sprite is loaded whatever the state field held before.
                SetState(IconState.Locked, true);
            }

            public IconState State
            {
                get { return state; }
            }

            public void SetState(IconState state, bool isForced = false)
            {
                // A repeated state is ignored unless forced, which keeps effects from replaying.
                if (state == this.state && !isForced)
                    return;

                switch (state)
                {
                    case IconState.Empty:
                        image.sprite = BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Empty");
                        // Empty and Unlocked share one sprite but play different effects; each
                        // effect is placed at the icon's world position and rotation under the
                        // board.
                        EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_use", board.transform, true, effect =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;

                    case IconState.Full:
                        image.sprite = BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource");
                        EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_refill", board.transform, true, effect =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;

                    case IconState.Unlocked:
                        image.sprite = BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Empty");
                        EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_break", board.transform, true, effect =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;

                    // Locking only swaps the sprite and plays no effect.
                    case IconState.Locked:
                        image.sprite = BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Locked");
                        break;
                }

                this.state = state;
            }
        }
    }
}
