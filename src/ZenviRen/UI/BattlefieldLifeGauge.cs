/*
 * Drives a HUD life bar: a front fill and a trailing back fill are tweened toward value/max, a
 * light image follows the front fill's edge, a text counts the rounded life, and floating number
 * texts rise for each change. SetValue and SetMaxTween both stop the running max sequence and
 * whatever ActiveTweenPool holds under this component's hash before building a new DOTween
 * sequence. Awake has to run before Init, SetValue or SetMaxTween, because it finds the child
 * images and texts and caches the parent sizes used for positioning. Floating texts come from a
 * small Pool that clones the hidden DiffText template.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using IxmeZa;
using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    /// <summary>
    /// 전장 HUD 유닛 LIFE 게이지.
    /// </summary>
    partial class BattlefieldLifeGauge : MonoBehaviour
    {
        /// <summary>
        /// DiffText is looked up from the parent transform, the others from this one; bars start
        /// empty and the light fully transparent so the first Init animates up from zero.
        /// </summary>
        private void Awake()
        {
            lifeText = transform.FindChildByName<Text>("LifeText");
            diffText = transform.parent.FindChildByName<Text>("DiffText");
            foreBar = transform.FindChildByName<Image>("Fill");
            backBar = transform.FindChildByName<Image>("Damage");
            lightEffect = transform.FindChildByName<Image>("LifeLightEffect");

            foreBar.fillAmount = 0;
            backBar.fillAmount = 0;
            lightEffect.color = new Color(1F, 1F, 1F, 0F);

            diffText.SetActive(false);
            // The hidden DiffText becomes the Pool's clone source; ShowDiff activates the copies.
            pool.Original = diffText;

            // Parent sizes are read once here, so later layout changes do not reach the light
            // position or the float distance.
            lightEffectParentWidth = lightEffect.transform.parent.GetComponent<RectTransform>().rect.width;
            diffTextParentHeight = diffText.transform.parent.GetComponent<RectTransform>().rect.height;

            // Endless yoyo pulse on the light's scale, running apart from the bar sequences.
            lightEffect.transform.DOScale(new Vector3(0.87F, 0.93F, 1F), 0.06F).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Stores the max and animates both bars to full with no floating number.
        /// </summary>
        public void Init(int max)
        {
            this.max = max;
            SetValue(max, 0);
        }

        public void SetValue(int value, int diff = 0)
        {
            // Kill(true) completes the old max sequence, so the bars sit at its end values before
            // the new tween reads them.
            if (maxTweener != null)
            {
                maxTweener.Pause();
                maxTweener.Kill(true);
            }
            ActiveTweenPool.Instance.Kill(this.GetHashCode(), false);

            // The back bar is lifted to the front bar first, e.g. fore 0.4 and back 0.3 makes back
            // 0.4, so on a rise it does not start below the front.
            if (backBar.fillAmount < foreBar.fillAmount)
                backBar.fillAmount = foreBar.fillAmount;
            // Example: value 50 of max 200 gives 0.25; max 0 gives 0 rather than dividing by zero.
            var target_ = max != 0 ? (float)value / max : 0F;
            var seq = DOTween.Sequence();

            // The light turns on at the start when life is above zero and turns off only after
            // both fills finish, and only when the value is below 1.
            seq.AppendCallbackFix(() =>
            {
                if (value > 0)
                    ToggleLightEffect(true);
            });
            seq.Append(DOTween.To(() => foreBar.fillAmount, x => { foreBar.fillAmount = x; }, target_, foreDuration).SetEase(foreEase));
            // Joined so both fills move together, but the back bar's own duration, ease and delay
            // make it trail behind and show the lost chunk.
            seq.Join(DOTween.To(() => backBar.fillAmount, x => { backBar.fillAmount = x; }, target_, backDuration).SetEase(backEase).SetDelay(backDelay));
            seq.AppendCallbackFix(() =>
            {
                if (value < 1)
                    ToggleLightEffect(false);
            });
            // Each frame the light x is parent width times fill (300 × 0.25 = 75) and the text
            // shows round(fill × max), so the number counts along with the bar.
            seq.OnUpdate(() =>
            {
                var pos = lightEffect.transform.localPosition;
                pos.x = lightEffectParentWidth * (foreBar.fillAmount);
                lightEffect.transform.localPosition = pos;

                if (isHideHp)
                    lifeText.CheckDefaultFont().text = "???";
                else
                    lifeText.CheckDefaultFont().text = Mathf.Round(foreBar.fillAmount * max).ToString();
            });
            seq.Play();
            ActiveTweenPool.Instance.Add(this.GetHashCode(), seq);

            if (diff != 0)
                ShowDiff(diff);
            // Set at once, not when the tween ends; SetHideHp and SetMaxTween read it.
            current = value;
        }

        public void SetMax(int max)
        {
            this.max = max;
            SetValue(max, 0);
        }

        /// <summary>
        /// With isCurrentToMax the bar refills to the new max; otherwise current keeps its value
        /// and the ratio is taken against the new max, e.g. current 80 with new max 160 gives 0.5.
        /// </summary>
        public void SetMaxTween(int max, int diff = 0, bool isCurrentToMax = true)
        {
            if (maxTweener != null)
            {
                maxTweener.Pause();
                maxTweener.Kill(true);
            }
            ActiveTweenPool.Instance.Kill(this.GetHashCode(), false);

            if (isCurrentToMax)
                current = max;
            // A local copy that starts at the old max and is tweened to the new one for the text.
            var targetMax = this.max;
            var target_ = max != 0 ? (float)current / max : 0F;

            maxTweener = DOTween.Sequence();

            maxTweener.Join(DOTween.To(() => targetMax, x => { targetMax = x; }, max, foreDuration).SetEase(foreEase));
            maxTweener.Join(DOTween.To(() => foreBar.fillAmount, x => { foreBar.fillAmount = x; }, target_, foreDuration).SetEase(foreEase));
            // Unlike SetValue, the back bar uses the front duration and ease with no delay, so
            // both bars move as one.
            maxTweener.Join(DOTween.To(() => backBar.fillAmount, x => { backBar.fillAmount = x; }, target_, foreDuration).SetEase(foreEase));
            maxTweener.OnUpdate(() =>
            {
                var pos = lightEffect.transform.localPosition;
                pos.x = lightEffectParentWidth * (foreBar.fillAmount);
                lightEffect.transform.localPosition = pos;

                // The text counts up the max only when refilling and not hidden; otherwise it
                // keeps its last content.
                if (isCurrentToMax && !isHideHp)
                    lifeText.CheckDefaultFont().text = Mathf.Round(targetMax).ToString();
            });
            maxTweener.Play();
            ActiveTweenPool.Instance.Add(maxTweener.GetHashCode(), maxTweener);

            if (diff != 0)
                ShowDiff(diff);
            // Assigned last so targetMax above started from the old max.
            this.max = max;
        }

        /// <summary>
        /// Hiding writes "???" at once; unhiding replays SetValue with the stored current to redraw
        /// the real number from the present fill.
        /// </summary>
        public void SetHideHp(bool hidehp)
        {
            isHideHp = hidehp;
            if(hidehp)
                lifeText.CheckDefaultFont().text = "???";
            else
                SetValue(current,0);
        }

        private void ShowDiff(int diff)
        {
            // Spawn returns null when the list is empty and no template is set.
            Text text = pool.Spawn();
            if (text == null)
                return;

            // Placed beside the template with worldPositionStays false so it keeps the template's
            // local layout.
            text.transform.SetParent(pool.Original.transform.parent, false);
            text.CheckDefaultFont().text = diff.ToString();
            text.rectTransform.anchoredPosition = new Vector2(Random.Range(20, -20) * 2, 0F);
            text.SetActive(true);

            var tw = DOTween.Sequence();
            // Alpha is reset on start because a pooled text returns fully faded.
            tw.OnStart(() =>
            {
                text.color = text.color.OverrideAlpha(1F);
            });
            // Rises by the parent's height while a separately delayed fade runs; on completion the
            // text goes back to the pool.
            tw.Append(text.transform.DOLocalMoveY(diffTextParentHeight, diffMoveDuration).SetEase(diffMoveEase));
            tw.Join(DOTween.ToAlpha(() => text.color, x => { text.color = x; }, 0F, diffAlphaDuration).SetEase(diffAlphaEase).SetDelay(diffAlphaDelay));
            tw.OnComplete(() =>
            {
                pool.Despawn(text);
            });
            tw.Play();

            ActiveTweenPool.Instance.Add(text.GetHashCode(), tw);
        }

        private void ToggleLightEffect(bool isToggled)
        {
            // Repeated calls with the same state return early and do not restart the fade; fade in
            // takes 0.2s, fade out 0.1s.
            if (isToggled == isToggledLight)
                return;

            isToggledLight = isToggled;

            if (isToggledLight)
            {
                var w = DOTween.ToAlpha(() => lightEffect.color, x => { lightEffect.color = x; }, 1F, 0.2F);
                ActiveTweenPool.Instance.Add(lightEffect.GetHashCode(), w);
            }
            else
            {
                var w = DOTween.ToAlpha(() => lightEffect.color, x => { lightEffect.color = x; }, 0F, 0.1F);
                ActiveTweenPool.Instance.Add(lightEffect.GetHashCode(), w);
            }
        }

        private partial class Pool
        {
            public Pool()
            {
                list = new List<Text>();
            }

            public Text Spawn()
            {
                Text instance = null;
                // Pops from the end and skips entries Unity reports as destroyed, until one is
                // found or the list is empty.
                while (instance == null && list.Count > 0)
                    instance = list.RemoveLast();

                if (instance == null && Original != null)
                {
                    instance = GameObject.Instantiate(Original);
                    // A fresh clone of Original is made only when nothing reusable is left.
                    instance.gameObject.hideFlags = HideFlags.DontSave;
                }

                return instance;
            }

            public void Despawn(Text instance)
            {
                if (instance == null)
                    return;

                instance.SetActive(false);

                // A list of 10 still takes the text, making 11; from 11 on, returned texts are
                // destroyed.
                if (list.Count > 10)
                {
                    instance.transform.SetParent(null);
                    instance.gameObject.DestroySelf();
                }
                else
                    list.Add(instance);
            }
        }

        /// <summary>
        /// Reads the first six characters as RR GG BB hex with alpha fixed at 255, e.g. "FF8000"
        /// gives (255,128,0); shorter strings or bad digits throw from Substring or Parse.
        /// </summary>
        private static Color HexToColor(string hex)
        {
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

            return new Color32(r, g, b, 255);
        }
    }
}
