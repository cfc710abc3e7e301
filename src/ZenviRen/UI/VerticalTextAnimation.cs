/*
 * Shows a count from Begin to End as a column of digits rolling upward, one rolling strip per
 * decimal place, and ends by showing the final number on the original Text with a fading, growing
 * copy. OnAnimationStart drives the work. Reset splits both numbers into per-place AnimData
 * entries, ones place first. SetArea then builds a masked panel of cloned Text pairs for them.
 * After that, RunAnimationUp and OnSingleRunComplete chain tweens until every entry is complete.
 * Every method shares animData, movingDigits, stoppedDigit, panel and maskRoot, so Reset must run
 * before SetArea, and both must run before any tween starts.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 수평으로 동작하던 VerticalNumberAni를 수직 숫자카운팅으로 동작하도록 변경(투시 모양 카운팅)
/// </summary>
namespace ZenviRen.UI
{
    [RequireComponent(typeof(Text))]
    public partial class VerticalTextAnimation : MonoBehaviour
    {
        /// <summary>
        /// One decimal place of the count. Current is null while that place has no starting digit
        /// in Begin. Stopable lets the place finish once Current reaches Target. Pair holds the two
        /// stacked Texts that slide together.
        /// </summary>
        class AnimData
        {
            public int? Current;
            public int? From;
            public int Target;
            public bool Stopable;
            public float SpeedRatio;
            public Text Previous;
            public Text Next;
            public RectTransform Pair;
            public bool IsComplete;
            public Tween Tween;
        }

        /// <summary>
        /// Example: Begin=95, End=123 gives ones (5→3), tens (9→2) and hundreds (none→1), so
        /// movingDigits=2. The hundreds entry waits for a carry, while ones and tens roll on their
        /// own.
        /// </summary>
        public void OnAnimationStart(int begin, int end)
        {
            Begin = begin;
            End = end;
            Reset();
            SetArea();
            // The original Text is hidden so only the rolling clones show until EnlargeText turns
            // it back on.
            GetComponent<Text>().enabled = false;
            // End=0 yields no entries, so the final state is shown at once.
            if (animData.Count == 0)
            {
                OnTextIncreaseComplete();
                return;
            }
            if (movingDigits >= 2)
            {
                // Places above the highest moving one already match and are marked done so the
                // completion check can pass. Only places below movingDigits get tweens; the
                // movingDigits place itself advances only by carry.
                for (int i = movingDigits + 1; i < animData.Count; i++)
                    animData[i].IsComplete = true;
                animData[movingDigits].Stopable = true;
                for (int i = 0; i < movingDigits; i++)
                    RunAnimationUp(animData[i]);
            }
            else if (movingDigits == 1)
            {
                // Here the tens place is the top mover; only the ones place rolls and carries into
                // it.
                for (int i = 2; i < animData.Count; i++)
                    animData[i].IsComplete = true; // 백의자리 이상의 숫자는 안만들어짐
                animData[1].Stopable = true;

                RunAnimationUp(animData[0]);
            }
            else
            {
                // Only the ones place changes, so it can stop as soon as it reaches its target.
                for (int i = 1; i < animData.Count; i++)
                    animData[i].IsComplete = true; // 일의자리 이외의 숫자는 안만들어짐

                animData[0].Stopable = true;
                RunAnimationUp(animData[0]);
            }
        }
        /// <summary>
        /// 현재 거리에 따라 애니메이션 할 숫자들을 생성
        /// </summary>
        void Reset()
        {
            original = GetComponent<Text>();
            // Shows Begin while the rolling digits are built.
            original.CheckDefaultFont().text = Begin.ToString();
            animData = new List<AnimData>();

            // Repeated runs replace the old mask so clones from an earlier run do not pile up.
            if (maskRoot != null)
                Destroy(maskRoot.gameObject);
            maskRoot = new GameObject("MaskRoot");
            maskRoot.transform.SetParent(original.transform.parent);
            RectTransform rt = maskRoot.AddComponent<RectTransform>();
            // A top-left pivot and the original's anchors and position put the mask where the
            // original text sits. The RectMask2D clips digits that roll outside it.
            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = original.rectTransform.anchorMin;
            rt.anchorMax = original.rectTransform.anchorMax;
            rt.sizeDelta = new Vector2(200, original.rectTransform.rect.height + 2);
            rt.anchoredPosition3D = new Vector2(original.rectTransform.anchoredPosition.x, original.rectTransform.anchoredPosition.y);
            rt.localScale = new Vector3(1, 1, 1);
            maskRoot.AddComponent<RectMask2D>().enabled = true;

            int divider = Begin;
            int num = End;

            // Places are taken from End, so Begin digits above End's length are dropped. Once
            // Begin runs out of digits, From becomes null.
            while(num != 0)
            {
                AnimData data = new AnimData();
                if(divider == 0)
                    data.From = null;
                else
                    data.From = divider % 10;

                data.Current = data.From;
                data.Target = num % 10;
                data.Stopable = false;
                data.IsComplete = false;
                data.SpeedRatio = ChangeSpeed;

                animData.Add(data);
               
                divider = divider / 10;
                num = num / 10;
            }

            foreach (AnimData data in animData)
            {
                // The loop visits entries ones place first, so movingDigits ends at the highest
                // place that must change or has no starting digit. If every place already matches,
                // it stays as before.
                if (data.From != data.Target || data.From == null)
                    movingDigits = animData.FindIndex(data);
            }
            // stoppedDigit - 2 equals movingDigits - 1, the place whose carry advances the top
            // mover in OnSingleRunComplete.
            stoppedDigit = movingDigits + 1;
        }

        void SetArea()
        {
            // The panel sits under the mask and holds one Pair per place.
            panel = new GameObject().AddComponent<RectTransform>();
            panel.SetParent(maskRoot.transform);
            panel.transform.name = "AnimationPanel";
            RectTransform rt = maskRoot.GetComponent<RectTransform>();
            panel.pivot = rt.pivot;
            panel.anchorMin = rt.anchorMin;
            panel.anchorMax = rt.anchorMax;
            panel.anchoredPosition3D = Vector3.zero;
            panel.localScale = Vector3.one;
            panel.sizeDelta = original.rectTransform.sizeDelta;

            foreach (AnimData data in animData)
            {
                data.Pair = new GameObject().AddComponent<RectTransform>();
                VerticalLayoutGroup group = data.Pair.GetOrAddComponent<VerticalLayoutGroup>();
                group.childAlignment = TextAnchor.UpperLeft;
                group.spacing = spacing;
                group.childControlHeight = false;
                group.childControlWidth = false;
                data.Pair.SetParent(panel);
                data.Pair.SetAsFirstSibling();
                data.Pair.anchorMin = Vector2.zero;
                data.Pair.anchorMax = Vector2.zero;
                data.Pair.pivot = Vector2.zero;
                data.Pair.localScale = Vector3.one;

                // Each place gets two clones of this object. Their copy of this component is
                // destroyed so the clones do not start animations of their own.
                data.Previous = Instantiate(gameObject).GetComponent<Text>();
                data.Next = Instantiate(gameObject).GetComponent<Text>();
                Destroy(data.Previous.GetComponent<VerticalTextAnimation>());
                Destroy(data.Next.GetComponent<VerticalTextAnimation>());

                // The clone's first child is removed.
                Destroy(data.Previous.transform.GetChild(0).gameObject);
                Destroy(data.Next.transform.GetChild(0).gameObject);

                data.Previous.resizeTextForBestFit = false;
                data.Next.resizeTextForBestFit = false;

                data.Previous.GetComponent<ContentSizeAdjuster>().MinSize = new Vector2(29, 0);
                data.Next.GetComponent<ContentSizeAdjuster>().MinSize = new Vector2(29, 0);

                data.Previous.enabled = true;
                data.Next.enabled = true;

                data.Previous.gameObject.SetActive(true);
                data.Next.gameObject.SetActive(true);

                data.Previous.rectTransform.SetParent(data.Pair);
                data.Next.rectTransform.SetParent(data.Pair);

                data.Previous.transform.localScale = Vector3.one;
                data.Next.transform.localScale = Vector3.one;

                // With no starting digit, Previous shows a space, and Next gets an empty string
                // from the null nullable.
                data.Previous.CheckDefaultFont().text = data.Current == null? " " : data.Current.ToString();
                data.Next.CheckDefaultFont().text = ((data.Current + 1) % 10).ToString();

                float width = data.Previous.rectTransform.rect.width > data.Next.rectTransform.rect.width ? data.Previous.rectTransform.rect.width : data.Next.rectTransform.rect.width;     //숫자 1은 폭 사이즈가 10으로 나옴
                data.Pair.sizeDelta = new Vector2(width, data.Previous.rectTransform.rect.height + data.Next.rectTransform.rect.height + spacing);
            }

            float x = 0;
            // Walks from the highest place down, so the leftmost pair is the highest place and x
            // adds up widths left to right. Each Pair is twice the text height and starts at minus
            // half of that, which puts Previous in view.
            for (int i = animData.Count - 1; i >= 0; i--)
            {
                AnimData data = animData[i];
                data.Pair.sizeDelta = new Vector2(data.Previous.rectTransform.rect.width, data.Previous.rectTransform.rect.height * 2);
                data.Pair.anchoredPosition3D = new Vector3(x, -data.Pair.rect.height / 2, 0);
                x += data.Pair.rect.width;
            }
        }

        void RunAnimationUp(AnimData data)
        {
            if (data.IsComplete)
                return;

            // Slides the Pair up to Next's height plus spacing over SpeedRatio seconds; on
            // completion the place advances through OnSingleRunComplete.
            data.Tween = data.Pair.DOAnchorPosY(data.Next.rectTransform.rect.height + spacing, data.SpeedRatio).OnComplete(() => OnSingleRunComplete(data));
        }

        void OnSingleRunComplete(AnimData data)
        {
            // UpdateUI runs first, so the checks below see the new digit.
            UpdateUI(data);
            int myIndex = animData.FindIndex(data);
            if (myIndex == 0)
            {
                // The ones place has no lower place to unlock; once it finishes, only the overall
                // completion check is left.
                if (data.Stopable && data.Current == data.Target)
                {
                    data.IsComplete = true;
                    OnTextIncreaseComplete();
                }
                else
                {
                    RunAnimationUp(data);
                    // When the ones digit turns 9, its next roll goes to 0, so the tens place gets
                    // one roll as a carry. This happens only when tens is the top mover.
                    if(data.Current== 9 && !animData[1].IsComplete && movingDigits ==1)
                        RunAnimationUp(animData[1]);
                }
            }
            else
            {
                if (data.Stopable && data.Current == data.Target)
                {
                    data.IsComplete = true;
                    // A finished place lets the next lower place stop at its own target, so places
                    // settle from the highest down.
                    animData[myIndex - 1].Stopable = true;
                    OnTextIncreaseComplete();
                }
                else
                {
                    // The top moving place never rolls by itself; it only moves when a carry comes
                    // from movingDigits - 1.
                    if (movingDigits != myIndex)
                    {
                        RunAnimationUp(data);
                        if (data.Current == 9 && !animData[myIndex + 1].IsComplete && myIndex == stoppedDigit - 2)
                            RunAnimationUp(animData[myIndex + 1]);
                    }
                }
            }
        }

        void UpdateUI(AnimData data)
        {
            // Advances the digit with wraparound: 9 becomes 0. A null digit stays null through +=
            // 1 and % 10, so ?? gives 1.
            data.Current = (data.Current += 1) % 10 ?? 1;

            data.Previous.CheckDefaultFont().text = data.Current.ToString();
            data.Next.CheckDefaultFont().text = ((data.Current + 1) % 10).ToString();

            float width = data.Previous.rectTransform.rect.width > data.Next.rectTransform.rect.width ? data.Previous.rectTransform.rect.width : data.Next.rectTransform.rect.width;
            data.Pair.sizeDelta = new Vector2(width, data.Previous.rectTransform.rect.height + data.Next.rectTransform.rect.height + spacing);

            int index = animData.FindIndex(data);
            float x = 0;
            // x is the total width of all higher places, which sit to the left. The Pair is then
            // set back below its tween target so the new Previous digit sits in view for the next
            // roll.
            for (int i = index + 1; i < animData.Count; i++)
                x += animData[i].Pair.rect.width;
            data.Pair.anchoredPosition = new Vector2(x, -(data.Next.rectTransform.rect.height + spacing));
        }

        void OnTextIncreaseComplete()
        {
            // Every place must be complete, including ones marked complete without a tween.
            bool isAllComplete = true;
            foreach (AnimData data in animData)
                isAllComplete &= data.IsComplete;

            if (isAllComplete)
            {
                panel.SetActive(false);
                EnlargeText();
            }
        }

        /// <summary>
        /// 애니메이션 완료 후 강조 이펙트 처리
        /// </summary>
        void EnlargeText()
        {
            GetComponent<Text>().enabled = true;
            original.CheckDefaultFont().text = End.ToString();
            // The mask is switched off so the enlarged copy can grow past the original bounds.
            maskRoot.GetComponent<RectMask2D>().enabled = false;

            // A centred child copy of this object, without this component, grows to 1.4 times its
            // size and fades to 0.1 alpha over 0.5 seconds. It is destroyed when the fade ends.
            GameObject enlarge = Instantiate(gameObject, transform);
            enlarge.transform.name = "EnlargeEffect";
            Destroy(enlarge.GetComponent<VerticalTextAnimation>());
            Destroy(enlarge.transform.GetChild(0).gameObject);
            RectTransform rt = enlarge.GetComponent<RectTransform>();
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = Vector2.zero;
            enlarge.transform.DOScale(new Vector3(1.4f, 1.4f, 1.0f), 0.5f);
            enlarge.GetComponent<Text>().DOFade(0.1f, 0.5f).OnComplete(() => Destroy(enlarge));
        }

        [DisableInEditorMode, Button(ButtonSizes.Large)]
        void StartDebug()
        {
            // Builds the digits and hides the original like OnAnimationStart, but starts no
            // tweens; RunDebug starts them.
            Reset();
            SetArea();
            GetComponent<Text>().enabled = false;
        }

        [DisableInEditorMode, Button(ButtonSizes.Large)]
        void RunDebug()
        {
            if (movingDigits >= 2)
            {
                animData[movingDigits].Stopable = true;
                for (int i = 0; i < movingDigits; i++)
                    RunAnimationUp(animData[i]);
            }
            else if (movingDigits == 1)
            {
                for (int i = 2; i < animData.Count; i++)
                    animData[i].IsComplete = true; // 백의자리 이상의 숫자는 안만들어짐
                animData[1].Stopable = true;

                RunAnimationUp(animData[0]);
            }
            else
            {
                for (int i = 1; i < animData.Count; i++)
                    animData[i].IsComplete = true;

                animData[0].Stopable = true;
                RunAnimationUp(animData[0]);
            }
        }

        [DisableInEditorMode, Button(ButtonSizes.Large)]
        void Skip()
        {
            // Stops every running tween and marks every place done, so OnTextIncreaseComplete
            // shows End at once.
            foreach (AnimData data in animData)
            {
                if (data.Tween != null)
                    data.Tween.Kill();
                data.IsComplete = true;
            }
            OnTextIncreaseComplete();
        }

        [DisableInEditorMode, Button(ButtonSizes.Large)]
        void Pause()
        {
            // Toggles each tween: playing ones pause and paused ones resume.
            foreach (AnimData data in animData)
            {
                if (data.Tween != null)
                {
                    if (data.Tween.IsPlaying())
                        data.Tween.Pause();
                    else
                        data.Tween.Play();
                }
            }
        }
    }
}
