/*
 * Shows an integer in a text field, tweening the displayed number from the old value to the new
 * one, and floats the signed difference (+50, -30) as a separate text that moves, waits and fades.
 * UpdateValue queues each nonzero difference and starts the count tween. A coroutine started in
 * Awake takes queued differences one at a time and uses clone texts from a pool built from
 * diffText. Tweens are registered in ActiveTweenPool under the hash code of this component or of
 * each clone, so a later call or Skip can kill them by that key. The shared diffIsMoving flag
 * keeps a new difference text from moving until the previous one has finished its move.
 */
using Melvezo;
using IxmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;
using ZenviRen.Localization;
using ZenviRen.Sound;
using System.Globalization;

public class ValueTextUpdater : ZenviRen.MVUIPartBehaviour
{
    [SerializeField, Indent(1), FoldoutGroup("Object Link")]
    private Text valueText;
    [SerializeField, Indent(1), FoldoutGroup("Object Link")]
    private Text diffText;
    [SerializeField, Indent(1), FoldoutGroup("Object Link")]
    private string valueFormat;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private float valueChangeDuration;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private Transform diffMoveStart;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private Vector3 diffMoveEnd;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private Ease diffMoveEase;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private float diffMoveDuration;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private float diffWaitDuration;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private Color diffColor;
    [SerializeField, Indent(1), FoldoutGroup("Direction Link")]
    private float diffAlphaDuration;

    [SerializeField, Indent(1), FoldoutGroup("Test")]
    private int testValue;

    /// <summary>
    /// Recycles clones of Origianl: Spawn reuses an idle text or instantiates one under the
    /// template's parent, and every spawned text stays in the used list until Despawn.
    /// </summary>
    private class Pool
    {
        public Text Origianl;
        private List<Text> list = new List<Text>();
        private List<Text> usedList = new List<Text>();

        public Pool()
        {
        }

        public Text Spawn()
        {
            Text text = null;

            if (list.Count > 0)
                text = list.RemoveLast();
            else
                text = GameObject.Instantiate(Origianl, Origianl.transform.parent, false);

            usedList.Add(text);
            return text;
        }

        public void Despawn(Text text)
        {
            text.SetActive(false);
            usedList.Remove(text);

            // Keeps at most 11 idle texts; once 11 are stored, any further despawned text is
            // destroyed instead.
            if (list.Count > 10)
                GameObject.Destroy(text.gameObject);
            else
                list.Add(text);
        }

        public List<Text> GetUsedList()
        {
            return usedList;
        }
    }

    private int currentValue;
    public int CurrentValue => currentValue;
    private Queue<int> diffQueue = new Queue<int>();
    private Pool pool = new Pool();
    private Text beforeText;
    private bool diffIsMoving;
    private bool isInit;

    protected override void Awake()
    {
        base.Awake();
        // diffText serves as the template for the pooled clones, so its own text is cleared.
        diffText.CheckDefaultFont().text = string.Empty;
        valueText.supportRichText = true;
        diffText.supportRichText = true;
        pool.Origianl = diffText;
        Chore.Execute(ShowDiffCoroutine());
    }

    public void Skip()
    {
        ZenviRen.ActiveTweenPool.Instance.Kill(this.GetHashCode());
        SetValue(currentValue);

        var list = pool.GetUsedList();

        // Despawn removes the text from the used list, so taking index 0 on each pass empties the
        // list and ends the loop.
        while (list.Count > 0)
        {
            var text = list[0];
            ZenviRen.ActiveTweenPool.Instance.Kill(text.GetHashCode());
            pool.Despawn(text);
        }

        // Clearing the flag lets the coroutine stop waiting on a move whose tween was just killed;
        // queued differences stay and are shown afterwards.
        beforeText = null;
        diffIsMoving = false;
    }

    public void SetValueFormat(string format)
    {
        valueFormat = format;
    }

    public void InitValue(int value)
    {
        currentValue = value;
        SetValue(currentValue);
    }

    public void UpdateValue(int value, UISound sound = UISound.MoneyCount)
    {
        // The first call only sets the value, with no difference text, sound or tween.
        if (isInit == false)
        {
            InitValue(value);
            isInit = true;
            return;
        }

        // Floats let the tween interpolate; on each update the value is cast back to int, which
        // truncates toward zero.
        float startValue = currentValue;
        float endValue = value;
        int diffValue = value - currentValue;

        if (diffValue != 0)
        {
            diffQueue.Enqueue(diffValue);
            sound.PlayUISound(gameObject);
        }

        // Killing the previous count tween means rapid calls restart from the stored target, not
        // from the number shown mid-animation.
        ZenviRen.ActiveTweenPool.Instance.Kill(this.GetHashCode());
        var sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => startValue, x => startValue = x, endValue, valueChangeDuration).SetEase(Ease.OutCubic));
        sequence.OnUpdate(() =>
        {
            SetValue((int)startValue);
        });
        sequence.Play();

        ZenviRen.ActiveTweenPool.Instance.Add(this.GetHashCode(), sequence);
        ZenviRen.Presentation.Holder.Add(sequence);

        // Stored at once, so the next call measures its difference from this target even while the
        // tween is still running.
        currentValue = value;
    }

    private void SetValue(int value)
    {
        string text = GetLocaleValue(value);
        // A non-empty format must contain {0}, which receives the locale-formatted number.
        if (valueFormat != string.Empty)
            valueText.CheckDefaultFont().text = string.Format(valueFormat, text);
        else
            valueText.CheckDefaultFont().text = text;
    }

    public static string GetLocaleValue(int value)
    {
        // Without the ToyModule the number is returned with no grouping.
        if (GameSystem.FindModule<Melvezo.ToyModule>() == null)
        {
            return value.ToString();
        }

        string strValue = value.ToString();

        // Only strings longer than five characters get group separators, e.g. 123456 but not
        // 12345; the minus sign counts, so -12345 also qualifies.
        if (strValue.Length > 5)
        {
            // A locale whose string is EN_US becomes en-us for the CultureInfo constructor.
            string locale = NPA.NPAccount.Instance.getLocale().ToString().ToLower().Replace("_", "-");

            CultureInfo culture = new CultureInfo(locale, false);

            NumberFormatInfo nfi = culture.NumberFormat;
            // The N format with zero decimal digits gives grouped integers only, e.g. 1234567 as
            // 1,234,567 under en-us.
            nfi.NumberDecimalDigits = 0;
            strValue = value.ToString("N", nfi);
        }

        return strValue;
    }

    private IEnumerator ShowDiffCoroutine()
    {
        while (true)
        {
            if (diffQueue.Count != 0)
            {
                int diffValue = diffQueue.Dequeue();

                Text diffClone = pool.Spawn();
                // If the previous text is still moving, its sequence is run again without the wait
                // before fading. The check against diffClone skips the case where the pool handed
                // back that same text.
                if (diffIsMoving && beforeText != null && beforeText != diffClone && beforeText.isActiveAndEnabled)
                {
                    DiffDirection(beforeText);
                }

                // Waits until the moving text's callback clears the flag, so two difference texts
                // do not move at the same time.
                while (diffIsMoving)
                    yield return null;

                diffClone.SetActive(true);
                diffClone.transform.localPosition = (diffMoveStart == null) ? pool.Origianl.transform.localPosition : diffMoveStart.localPosition;
                // Positive values get a plus sign; negative ones already carry a minus from
                // ToString.
                diffClone.CheckDefaultFont().text = (diffValue > 0 ? "+" : string.Empty) + diffValue.ToString();
                diffClone.color = diffColor;

                DiffDirection(diffClone, true);

                beforeText = diffClone;
                // Loops without yielding, so another queued difference is picked up in the same
                // frame and then waits at the flag check.
                continue;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves the text to start plus diffMoveEnd and clears diffIsMoving when the move ends. It then
    /// fades alpha to zero and returns the text to the pool. isDelay adds diffWaitDuration before
    /// the fade.
    /// </summary>
    private void DiffDirection(Text text, bool isDelay = false)
    {
        Vector3 startPos = (diffMoveStart == null) ? pool.Origianl.transform.localPosition : diffMoveStart.localPosition;
        ZenviRen.ActiveTweenPool.Instance.Kill(text.GetHashCode());
        var sequence = DOTween.Sequence();
        sequence.Append(text.transform.DOLocalMove(startPos + diffMoveEnd, diffMoveDuration).SetEase(diffMoveEase));
        sequence.AppendCallbackFix(() =>
        {
            diffIsMoving = false;
        });
        sequence.Append(DOTween.ToAlpha(() => text.color, x => text.color = x, 0f, diffAlphaDuration).SetEase(Ease.InCirc).SetDelay(isDelay ? diffWaitDuration : 0f));
        sequence.OnComplete(() => pool.Despawn(text));
        sequence.Play();

        // Keyed by the text's hash so a later DiffDirection or Skip can kill this sequence.
        ZenviRen.ActiveTweenPool.Instance.Add(text.GetHashCode(), sequence);
        ZenviRen.Presentation.Holder.Add(sequence);

        // Set after the sequence is built; the callback at the end of the move clears it.
        diffIsMoving = true;
    }
}
