/*
 * Shows a character's name, level and a percentage bar. Below max level the bar is the exp bar; at
 * max level it is the activity-point bar. Awake caches the child references. Initialize must run
 * before PlayIncreaseAnimation, since it sets currentLevel and maxLevel and chooses which bar and
 * TrailEndPivot are live. PlayIncreaseAnimation tweens the visible bar and registers each tween in
 * ActiveTweenPool under the bar's hash code, so each new call kills the bar's previous tween
 * first, and then plays a glow on the active group. CleanUp, also run on disable, destroys that
 * glow.
 */
using ZenviRen.CommonTools;
using ZenviRen.Localization;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.CardLevelUpScene
{
    public partial class ExpIndicator : MonoBehaviour
    {
        /// <summary>
        /// Starts as the exp group's pivot. Initialize repoints it to whichever group it shows, but
        /// PlayIncreaseAnimation never changes it, even when it switches to the activity-point bar.
        /// </summary>
        public GameObject TrailEndPivot { get; private set; }
        private void Awake()
        {
            userNameText = (Text)gameObject.FindChildByName(typeof(Text), "CharNameText");
            userLevelText = (Text)gameObject.FindChildByName(typeof(Text), "CharLevelText");

            expGroup = gameObject.FindChildByName("ExpBarGroup");
            userExpPercentageText = (Text)expGroup.FindChildByName(typeof(Text), "ExpText");
            // Both bars are looked up as "BarFill", so each lookup is scoped to its own group to
            // find the right one.
            userExpProgressBar = (MVProgressBar)expGroup.FindChildByName(typeof(MVProgressBar), "BarFill");
            TrailEndPivot = expGroup.FindChildByName("TrailEndPivot");

            activityPointGroup = gameObject.FindChildByName("ActivityPointBarGroup");
            userActivityPointText = (Text)activityPointGroup.FindChildByName(typeof(Text), "ActivityPointText");
            userActivityPointProgressBar = (MVProgressBar)activityPointGroup.FindChildByName(typeof(MVProgressBar), "BarFill");
            receiveGroup = activityPointGroup.FindChildByName("ReceiveGroup");
            receiveGroup.SetActive(false);
        }

        private void OnDisable()
        {
            CleanUp();
        }

        public void Initialize(string userName, int userLevel, int userExp, int maxExp, int maxLevel)
        {
            userNameText.CheckDefaultFont().text = userName;
            userLevelText.CheckDefaultFont().text = "Lv." + userLevel.ToString();

            // The ratio is clamped to 1, and the percentage truncates. For example, 45/60 gives
            // 75, 59/60 (0.983) gives 98, and 70/60 clamps to 1, giving 100.
            float progressRatio = (float)userExp / maxExp;
            progressRatio = Mathf.Min(1f, progressRatio);
            int progressPercentage = (int)(progressRatio * Mathf.Pow(10, 2));

            currentLevel = userLevel;
            this.maxLevel = maxLevel;

            // Only exact equality selects the activity-point bar; any other level shows the exp
            // bar.
            if (userLevel == maxLevel)
            {
                expGroup.SetActive(false);
                activityPointGroup.SetActive(true);

                TrailEndPivot = activityPointGroup.FindChildByName("TrailEndPivot");

                userActivityPointText.CheckDefaultFont().text = progressPercentage.ToString() + "%";
                userActivityPointProgressBar.Value = progressRatio;
            }
            else
            {
                expGroup.SetActive(true);
                activityPointGroup.SetActive(false);

                TrailEndPivot = expGroup.FindChildByName("TrailEndPivot");

                userExpPercentageText.CheckDefaultFont().text = progressPercentage.ToString() + "%";
                userExpProgressBar.Value = progressRatio;
            }
        }

        public void CleanUp()
        {
            // The flash is destroyed only while its root object is named "Root"; otherwise it is
            // left in place.
            if (flashGo != null && flashGo.transform.root.name.Equals("Root"))
            {
                EffectTool.Destroy(flashGo);
            }
        }

        public void PlayIncreaseAnimation(int toLevel, int toValue, int toMaxValue)
        {
            // Already at max level: toLevel is ignored, and the activity bar tweens over 0.4s from
            // its current value to min(1, toValue / toMaxValue).
            if (currentLevel == maxLevel)
            {
                expGroup.SetActive(false);
                activityPointGroup.SetActive(true);
                ActiveTweenPool.Instance.Kill(userActivityPointProgressBar.GetHashCode(), false);
                var startExpPercentage = userActivityPointProgressBar.Value;
                var targetExpPercentage = Mathf.Min(1f, (float)toValue / toMaxValue);
                Tweener tweener = DOTweenEx.ToFloat(startExpPercentage, targetExpPercentage, 0.4f, f =>
                {
                    userActivityPointProgressBar.Value = Mathf.Min(1f, f);
                    float showValue = Mathf.Floor(f * 100);
                    userActivityPointText.CheckDefaultFont().text = showValue.ToString() + "%";
                });
                ActiveTweenPool.Instance.Add(userActivityPointProgressBar.GetHashCode(), tweener);
            }
            else if (toLevel > currentLevel)
            {
                // The level is updated before the tween runs, so a call made mid-animation already
                // sees the new level. A jump of several levels, such as 3 to 5, still fills the
                // bar only once.
                currentLevel = toLevel;

                ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode(), false);
                var startExpPercentage = userExpProgressBar.Value;
                // Fills the exp bar to 100% in 0.2s. The completion handler then updates the level
                // text and refills from 0 to the new ratio in another 0.2s, on the activity bar if
                // the new level is max or on the exp bar otherwise.
                Tweener tweener = DOTweenEx.ToFloat(startExpPercentage, 1f, 0.2f, f =>
                {
                    userExpProgressBar.Value = Mathf.Min(1f, f);
                    // Floors the tweened fraction, so 0.756 shows as 75%.
                    int showValue = (int)Math.Floor(f * 100);
                    userExpPercentageText.CheckDefaultFont().text = showValue.ToString() + "%";
                });
                tweener.OnComplete(() =>
                {
                    if (currentLevel == maxLevel)
                    {
                        userLevelText.CheckDefaultFont().text = "Lv." + currentLevel.ToString();
                        // The finished fill tween is killed and replaced in the pool, so the
                        // follow-up tween becomes the one a later call will cancel.
                        ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode(), false);
                        expGroup.SetActive(false);
                        activityPointGroup.SetActive(true);
                        userActivityPointProgressBar.Value = 0;
                        Tweener _tweener = DOTweenEx.ToFloat(0f, (float)toValue / toMaxValue, 0.2f, f =>
                        {
                            userActivityPointProgressBar.Value = Mathf.Min(1f, f);
                            float showValue = Mathf.Floor(f * 100);
                            userActivityPointText.CheckDefaultFont().text = showValue.ToString() + "%";
                        });
                        ActiveTweenPool.Instance.Add(userActivityPointProgressBar.GetHashCode(), _tweener);
                    }
                    else
                    {
                        userLevelText.CheckDefaultFont().text = "Lv." + currentLevel.ToString();
                        ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode(), false);
                        userExpProgressBar.Value = 0;
                        Tweener _tweener = DOTweenEx.ToFloat(0f, (float)toValue / toMaxValue, 0.2f, f =>
                        {
                            userExpProgressBar.Value = Mathf.Min(1f, f);
                            int showValue = (int)Math.Floor(f * 100);
                            userExpPercentageText.CheckDefaultFont().text = showValue.ToString() + "%";
                        });
                        ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), _tweener);
                    }

                });
                ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), tweener);
            }
            else
            {
                // Same level, or a lower toLevel: the exp group is forced visible, and the bar
                // tweens over 0.4s from its current value to toValue / toMaxValue.
                expGroup.SetActive(true);
                activityPointGroup.SetActive(false);
                ActiveTweenPool.Instance.Kill(userExpProgressBar.GetHashCode(), false);
                var startExpPercentage = userExpProgressBar.Value;
                var targetExpPercentage = (float)toValue / toMaxValue;

                Tweener tweener = DOTweenEx.ToFloat(startExpPercentage, targetExpPercentage, 0.4f, f =>
                {
                    userExpProgressBar.Value = Mathf.Min(1f, f);
                    int showValue = (int)Math.Floor(f * 100);
                    userExpPercentageText.CheckDefaultFont().text = showValue.ToString() + "%";
                });
                ActiveTweenPool.Instance.Add(userExpProgressBar.GetHashCode(), tweener);
            }

            // The flash plays on whichever group is active right now. On a level-up to max, the
            // switch to the activity bar happens later in the completion handler, so the flash
            // lands on the exp group.
            PlayFlashEffect();
        }

        private void PlayFlashEffect()
        {
            // Clears the previous flash first, so repeated calls do not stack glows.
            CleanUp();

            flashGo = EffectTool.PlayOnce("Prefabs/FX001/Fx_UI_ExpGet_BarGlow", expGroup.activeSelf ? this.expGroup.transform : this.activityPointGroup.transform);
        }
    }
}
