/*
 * Keeps a UI Text readable by re-wrapping its string and resizing its RectTransform whenever the
 * Text marks its vertices dirty. SetDirty is the entry point: it records new source text, then
 * SliceText may rewrite the text with explicit line breaks and ResizeRect narrows the rect within
 * MaxSize. Progress across repeated calls is held in the readable, adjusted and isSuccess flags,
 * which ResetRect clears. The ignore flag stops text writes made by the component itself from
 * restarting the pass. The nested TextController measures per-line and per-word widths with a
 * TextGenerator and computes the break positions.
 */
using Melvezo;
using ZenviRen.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static ZenviRen.Data.DB;

[DisallowMultipleComponent]
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Text))]
public class ReadableText : UIBehaviour, ILayoutSelfController, ILayoutController
{
    /// <summary>
    /// FormerlySerializedAs keeps values saved under the older field names. An axis of MaxSize left
    /// at 0 means that axis has no upper bound in GetAdjustedSize.
    /// </summary>
    [SerializeField, FormerlySerializedAs("MaxSize")]
    private Vector2 maxSize;

    [SerializeField, FormerlySerializedAs("IsSliceWord")]
    private bool isSliceWord;

    [SerializeField, FormerlySerializedAs("IsHyphen")]
    private bool isHyphen;
    private Text text;
    private TextController textRectController;

    public Vector2 MaxSize
    {
        get { return maxSize; }
        set
        {
            maxSize = value;
            ResetRect();
        }
    }

    /// <summary>
    /// Slicing mode is forced by OnEnable and by the language Handler, so values set in the
    /// inspector do not survive enabling.
    /// </summary>
    public bool IsSliceWord
    {
        get { return isSliceWord; }
        set
        {
            isSliceWord = value;

            // The text is put back to the unsliced source before the rect is reset, so breaks
            // inserted under the previous mode are dropped.
            FontManager.CheckDefaultFont(text).text = originalText;
            ResetRect();
        }
    }
    public bool IsHyphen
    {
        get { return isHyphen; }
        set
        {
            isHyphen = value;
            ResetRect();
        }
    }

    private RectTransform rectTransformCache;
    private RectTransform rectTransform
    {
        get
        {
            if (!rectTransformCache)
            {
                rectTransformCache = (RectTransform)transform;
            }
            return rectTransformCache;
        }
    }
    /// <summary>
    /// originalText is the source string as last assigned from outside, with trailing CR/LF
    /// trimmed. beforeText is the string this component last wrote, and SetDirty compares against
    /// it to detect outside changes.
    /// </summary>
    private string originalText;
    private string beforeText;
    /// <summary>
    /// isSuccess ends the resize loop, readable and adjusted record that the preferred and the
    /// adjusted sizes have each been reached, and ignore suppresses reentrant SetDirty calls.
    /// </summary>
    private bool isSuccess;
    private bool ignore;
    private bool readable;
    private bool adjusted;

    protected override void OnEnable()
    {
        base.OnEnable();
        text = GetComponent<Text>();
        if (text)
        {
            text.RegisterDirtyVerticesCallback(SetDirty);
        }

        // Chinese and Japanese get character slicing; every other language leaves wrapping to the
        // Text component.
        isHyphen = false;
        switch (LocalizationDataRepository.TargetLanguage)
        {
            case Language.Traditional_Chinese:
            case Language.Simplified_Chinese:
            case Language.Japanese:
                isSliceWord = true;
                break;
            default:
                isSliceWord = false;
                break;
        }

        textRectController = new TextController(text, rectTransform);
        ResetRect();
    }
    protected override void OnDisable()
    {
        text = GetComponent<Text>();
        if (text)
        {
            text.UnregisterDirtyVerticesCallback(SetDirty);
            text = null;
        }
        base.OnDisable();
    }

    /// <summary>
    /// Both layout callbacks are empty because sizing is driven from SetDirty rather than from the
    /// layout pass.
    /// </summary>
    public virtual void SetLayoutHorizontal()
    {
    }

    public virtual void SetLayoutVertical()
    {
    }

    private void SetDirty()
    {
        if (!IsActive() || text == null || ignore)
        {
            return;
        }

        // Trailing CR/LF are trimmed before the comparison, so text that differs only by a final
        // newline is not treated as new.
        text.text = text.text.TrimEnd('\r','\n');
        // Text written by this component equals beforeText and skips this block, so only outside
        // assignments restart sizing from MaxSize with best fit turned off.
        if (beforeText != text.text)
        {
            // ignore stays set while the text is reassigned, because that assignment dirties the
            // vertices again and would otherwise call back into SetDirty.
            ignore = true;
            originalText = text.text;
            text.resizeTextForBestFit = false;
            beforeText = originalText.Replace('\r', ' ');
            FontManager.CheckDefaultFont(text).text = beforeText;
            ResetRect();
            ignore = false;
        }

        // Slicing runs before resizing so that the widths ResizeRect reads come from the sliced
        // text.
        SliceText();
        ResizeRect();
    }

    /// <summary>
    /// Returns the rect to full MaxSize and clears all progress flags, so the next ResizeRect
    /// starts over.
    /// </summary>
    public void ResetRect()
    {
        readable = false;
        adjusted = false;
        isSuccess = false;
        rectTransform.SetSizeWithCurrentAnchors(MaxSize);
    }

    /// <summary>
    /// The widths are measured again on every call because the rect size may have changed since the
    /// last pass.
    /// </summary>
    private void SliceText()
    {
        textRectController.SplitTextToWord();

        if (IsSliceWord && !isSuccess)
        {
            ignore = true;
            beforeText = textRectController.SliceWordsByRect(IsHyphen);
            FontManager.CheckDefaultFont(text).text = beforeText;
            ignore = false;
        }
    }

    /// <summary>
    /// Converges over several calls. On each axis it first applies the size the content prefers,
    /// then an adjusted width if the rect or the last line falls outside 60%–100% of MaxSize.x. If
    /// characters are still cut off, it falls back to best fit.
    /// </summary>
    private void ResizeRect()
    {
        if (isSuccess)
        {
            return;
        }

        ignore = true;

        // With MaxSize.x = 400, widths are kept between 240 and 400.
        float minWidth = MaxSize.x * 0.6f;
        float resizeWidth = GetAdjustedSize(0, minWidth, MaxSize.x);
        float resizeHeight = GetAdjustedSize(1, 0, MaxSize.y);

        // Without slicing, TextController proposes a width that fills out a short last line. With
        // slicing, the clamped preferred width is used as is.
        float preferWidth = IsSliceWord ? resizeWidth : textRectController.ResizedTextRectWidth();
        Vector2 resizeSize = new Vector2(preferWidth, resizeHeight);
        Vector2 adjustedSize = new Vector2(resizeWidth, resizeHeight);

        // The first call that finds the rect already at the wanted size sets readable, and from
        // then on this step no longer resizes.
        if (!rectTransform.rect.size.Approximately(resizeSize) && !readable)
        {
            rectTransform.SetSizeWithCurrentAnchors(resizeSize);
        }
        else
        {
            readable = true;
        }

        TextGenerator textGenerator = new TextGenerator();
        textGenerator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

        // The check covers both the rect width and the measured last-line width against the same
        // 60%–100% band.
        if (!(minWidth <= rectTransform.rect.size.x) ||
            !(rectTransform.rect.size.x <= maxSize.x) ||
            !(minWidth <= textRectController.LastLineSize()) ||
            !(textRectController.LastLineSize() <= maxSize.x))
        {
            if (!rectTransform.rect.size.Approximately(adjustedSize) && !adjusted)
            {
                rectTransform.SetSizeWithCurrentAnchors(adjustedSize);
            }
            else
            {
                adjusted = true;
            }
        }
        else
        {
            adjusted = true;
        }

        // The text is measured again at the current rect size to count how many characters the
        // generator actually lays out.
        textGenerator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

        // If fewer characters are generated than the string holds after adjustment, the unsliced
        // source is restored, best fit is enabled and the loop restarts. Because best fit is then
        // on, this branch cannot run again until SetDirty sees new text.
        if (!text.resizeTextForBestFit &&
            text.text.Length > textGenerator.characterCount &&
            adjusted)
        {
            ignore = true;
            beforeText = originalText.Replace('\r', ' ');
            FontManager.CheckDefaultFont(text).text = beforeText;

            text.resizeTextForBestFit = true;

            ignore = false;

            ResetRect();
        }
        else
        {
            isSuccess = true;
        }

        ignore = false;
    }

    /// <summary>
    /// Returns the layout preferred size on one axis (0 = x, 1 = y), clamped to [min, max]. A bound
    /// that is 0 is not applied. For example, with min 240 and max 400, a preferred 180 gives 240
    /// and a preferred 500 gives 400.
    /// </summary>
    private float GetAdjustedSize(int axis, float min, float max)
    {
        min = Mathf.Max(0, min);
        max = Mathf.Max(min, max);

        float size = LayoutUtility.GetPreferredSize(rectTransform, axis);

        if (!Mathf.Approximately(min, 0))
        {
            size = Mathf.Max(size, min);
        }

        if (!Mathf.Approximately(max, 0))
        {
            size = Mathf.Min(size, max);
        }

        return size;
    }

    #region Editor
    /// <summary>
    /// Editor context-menu entry that builds any missing references and forces a full pass.
    /// </summary>
    [ContextMenu("EditResizeRect")]
    public void EditResizeRect()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        if (textRectController == null)
        {
            textRectController = new TextController(text, rectTransform);
        }

        // Clearing beforeText makes SetDirty treat the current text as newly assigned.
        beforeText = string.Empty;
        ResetRect();
        SetDirty();
        ResizeRect();
    }
    #endregion Editor

    /// <summary>
    /// Uses the IsSliceWord setter, so a language change also restores the source text and resets
    /// the rect.
    /// </summary>
    [Handler]
    void Handler(ChangeLanguageMessage msg)
    {
        switch (msg.language)
        {
            case Language.Traditional_Chinese:
            case Language.Simplified_Chinese:
            case Language.Japanese:
                IsSliceWord = true;
                break;
            default:
                IsSliceWord = false;
                break;
        }
    }

    /// <summary>
    /// Measures the Text as currently laid out in the given rect. SplitTextToWord must run before
    /// the other queries, because they read the lists it fills.
    /// </summary>
    private class TextController
    {
        /// <summary>
        /// Holds one list per rendered line, and each list holds the widths of that line's words
        /// and of each blank character separately. lineWidthList holds the sum of each of these
        /// lists.
        /// </summary>
        private List<List<float>> wordsWidthListList;
        private List<float> lineWidthList;
        private Text text;
        private RectTransform rectTransform;

        public TextController(Text text, RectTransform rectTransform)
        {
            this.wordsWidthListList = new List<List<float>>();
            this.lineWidthList = new List<float>();
            this.text = text;
            this.rectTransform = rectTransform;
        }

        /// <summary>
        /// Walks the source text word by word alongside the generator's characters. A line's list
        /// is closed when the index reaches the start character of the next generator line; when
        /// there is no next line, characterCount - 1 is used instead.
        /// </summary>
        public void SplitTextToWord()
        {
            TextGenerator tg = new TextGenerator();
            tg.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

            wordsWidthListList.Clear();

            List<UILineInfo> uiLineInfos = new List<UILineInfo>(tg.lines);

            List<float> wordWidthList = new List<float>();

            int lineIndex = 1;

            int wordStartCharIndex;

            if (uiLineInfos.Count > lineIndex)
            {
                var line = uiLineInfos[lineIndex];
                wordStartCharIndex = line.startCharIdx;
            }
            else
            {
                wordStartCharIndex = tg.characterCount - 1;
            }

            var wordEndCharIndex = wordStartCharIndex;

            // " " 之類的開頭
            var i = 0;
            // Leading blanks are measured one character at a time before any word.
            for (; i < wordEndCharIndex; i++)
            {
                if (i >= text.text.Length ||!IsBlank(text.text[i]))
                {
                    break;
                }
                var charaInfo = tg.characters[i];
                wordWidthList.Add(charaInfo.charWidth);
            }

            // A first line made up only of blanks is closed here as a line of its own.
            if (i == wordEndCharIndex)
            {
                wordsWidthListList.Add(new List<float>(wordWidthList));

                wordWidthList.Clear();

                lineIndex++;

                if (uiLineInfos.Count > lineIndex)
                {
                    var line = uiLineInfos[lineIndex];
                    wordStartCharIndex = line.startCharIdx;
                }
                else
                {
                    wordStartCharIndex = tg.characterCount - 1;
                }

                wordEndCharIndex = wordStartCharIndex;
            }

            var replacedText = this.text.text;

            // A U+200B is inserted after each line feed so that Split also separates words at
            // newlines. The line feed stays at the end of the preceding word, so word lengths
            // still step through text.text.
            replacedText = replacedText.Replace("\n", $"\n{(char)0x200B}");

            var splitedWords = replacedText.Split(new char[] { ' ', '\r', (char)0x200B });

            foreach (var word in splitedWords)
            {
                if (word == string.Empty)
                {
                    continue;
                }

                var wordWidth = 0f;

                // A word's width is the sum of its characters' widths, starting at index i and
                // capped at characterCount.
                for (var j = i; ((j < i + word.Length) && j < tg.characterCount); j++)
                {
                    var charaInfo = tg.characters[j];

                    wordWidth += charaInfo.charWidth;
                }
                wordWidthList.Add(wordWidth);
                i += word.Length;
                // The blanks after a word are added as separate entries and consumed here, which
                // is why empty split results can be skipped without advancing i.
                for (; i < wordEndCharIndex; i++)
                {
                    if (i >= this.text.text.Length || !IsBlank(this.text.text[i]))
                    {
                        break;
                    }
                    var charaInfo = tg.characters[i];
                    wordWidthList.Add(charaInfo.charWidth);
                }

                // Reaching the next line's start closes the current line's list.
                if (i >= wordEndCharIndex)
                {
                    wordsWidthListList.Add(new List<float>(wordWidthList));
                    wordWidthList.Clear();
                    lineIndex++;
                    wordEndCharIndex = uiLineInfos.Count > lineIndex
                        ? uiLineInfos[lineIndex].startCharIdx
                        : tg.characterCount - 1;
                }
            }

            lineWidthList.Clear();

            foreach (var widthList in wordsWidthListList)
            {
                var lineWidth = 0f;

                foreach (var wordWidth in widthList)
                {
                    lineWidth += wordWidth;
                }
                lineWidthList.Add(lineWidth);
            }
        }

        /// <summary>
        /// Returns the text unchanged unless the last line is at most 33% of the rect width.
        /// Otherwise it rewraps the text against a narrower target width so that lines come out
        /// more even. The returned string keeps the U+200B after each line feed.
        /// </summary>
        public string SliceWordsByRect(bool isHyphen)
        {
            if (lineWidthList.Count == 0)
            {
                return text.text;
            }

            var lastLineMinWidth = rectTransform.rect.size.x * 0.33f;

            var lastLineWidth = lineWidthList.Last();
            if (lastLineWidth > lastLineMinWidth)
            {
                return text.text;
            }

            var fullLineWidth = 0f;

            foreach (var width in lineWidthList)
            {
                fullLineWidth += width;
            }

            // Dividing by count - 0.4 aims the lines at a target width between the average line
            // and the full total. For example, 3 lines totalling 900 give 900 / 2.6 ≈ 346.
            float maxWidth = fullLineWidth / (lineWidthList.Count - 0.4f);

            TextGenerator textGenerator = new TextGenerator();
            textGenerator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

            if (text.text.Length == 0)
            {
                return string.Empty;
            }

            float lineWidth = 0f;

            var slicedText = this.text.text;

            slicedText = slicedText.Replace("\n", $"\n{(char)0x200B}");
            var splitedWords = new List<string>(slicedText.Split(new char[] { '\r', ' ', (char)0x200B }));

            var wordIndex = 0;
            var word = splitedWords[wordIndex];

            int charIndex = 0;
            // Breaks are applied after the scan so indices keep matching the generator's characters.
            var breaks = new List<System.Tuple<int, int, string>>();
            for (int i = 0; i < textGenerator.characterCount; i++, charIndex++)
            {
                // Moves on to the next split word once the current one is used up. The last word
                // is kept even when its characters run out.
                if (charIndex >= word.Length && wordIndex < (splitedWords.Count - 1))
                {
                    charIndex = 0;
                    wordIndex++;
                    word = splitedWords[wordIndex];
                }

                // At each word start, the blanks before the word are added to the running width.
                if (charIndex == 0)
                {
                    while (i < textGenerator.characterCount && i < slicedText.Length && IsBlank(slicedText[i]))
                    {
                        lineWidth += textGenerator.characters[i].charWidth;
                        i++;
                    }

                    // Words shorter than 4 characters, words containing a digit, and words
                    // IsUnBalance rejects are never split. A break can only go before them.
                    bool isShort = word.Length < 4;
                    bool hasNumber = IsNumber(word);
                    bool isUnbalance = IsUnBalance(word, i, textGenerator.characters, lineWidth, maxWidth);

                    if (isShort || hasNumber || isUnbalance)
                    {
                        for (; i < textGenerator.characterCount && i < slicedText.Length && charIndex < word.Length; i++, charIndex++)
                        {
                            lineWidth += textGenerator.characters[i].charWidth;
                        }

                        while (i < textGenerator.characterCount && i < slicedText.Length && IsBlank(slicedText[i]))
                        {
                            lineWidth += textGenerator.characters[i].charWidth;
                            i++;
                        }
                        // Steps back one because the for loop's i++ runs next.
                        i--;
                        if (lineWidth >= maxWidth)
                        {
                            var isBlankBefore = IsBlank(slicedText[i - 1]);
                            // The break replaces the blank before i when there is one; otherwise a
                            // line feed is inserted before character i. Each tuple holds the
                            // position, the number of characters to remove and the text to insert.
                            breaks.Add(System.Tuple.Create(isBlankBefore ? i - 1 : i, isBlankBefore ? 1 : 0, "\n"));
                            lineWidth = 0;
                        }

                        continue;
                    }
                }

                lineWidth += textGenerator.characters[i].charWidth;

                // Any other word may break between any two characters once the running width
                // reaches the target.
                if (lineWidth >= maxWidth)
                {
                    var isWordNow = IsWord(slicedText[i]);
                    var isLastWord = i > 0 && IsWord(slicedText[i - 1]);
                    // With hyphenation, a break between two word characters inserts "-\n" before
                    // the current character. The new line then starts with the widths of both
                    // characters.
                    if (isHyphen && isWordNow && isLastWord)
                    {
                        breaks.Add(System.Tuple.Create(i, 0, "-\n"));
                        lineWidth = textGenerator.characters[i - 1].charWidth + textGenerator.characters[i].charWidth;
                    }
                    else
                    {
                        var isBlankBefore = IsBlank(slicedText[i - 1]);
                        breaks.Add(System.Tuple.Create(isBlankBefore ? i - 1 : i, isBlankBefore ? 1 : 0, "\n"));
                        lineWidth = textGenerator.characters[i].charWidth;
                    }
                }
            }

            // Breaks are applied from last to first so that each insertion leaves the positions of
            // earlier breaks unchanged.
            for (var b = breaks.Count - 1; b >= 0; b--)
            {
                slicedText = slicedText.Remove(breaks[b].Item1, breaks[b].Item2).Insert(breaks[b].Item1, breaks[b].Item3);
            }

            return slicedText;
        }

        /// <summary>
        /// Searches from the last line backwards for a line no wider than 33% of the line before
        /// it. It then moves words from the end of that previous line into it until it reaches a
        /// third of what remains, and returns the width the previous line would then have. If there
        /// is no such pair, it returns the current rect width.
        /// </summary>
        public float ResizedTextRectWidth()
        {
            if (lineWidthList.Count < 2)
            {
                return rectTransform.rect.size.x;
            }
            var lineCount = lineWidthList.Count - 1;
            for (var i = lineCount; i > 0; i--)
            {
                var lastWidth = lineWidthList[i];

                var prevWidth = lineWidthList[i - 1];

                var wordsWidthList = wordsWidthListList[i - 1];

                var minWidth = prevWidth * 0.33f;

                if (lastWidth > minWidth)
                {
                    continue;
                }

                var wordIndex = 1;

                while (wordsWidthList.Count - wordIndex > 0 && lastWidth < minWidth)
                {
                    lastWidth += wordsWidthList[wordsWidthList.Count - wordIndex];
                    minWidth = (prevWidth + lineWidthList[i] - lastWidth) * 0.33f;
                    wordIndex++;
                }

                return lineWidthList[i - 1] + lineWidthList[i] - lastWidth;
            }

            return rectTransform.rect.size.x;
        }

        /// <summary>
        /// Returns 0 when no lines were measured, since LastOrDefault on an empty float list yields
        /// 0.
        /// </summary>
        public float LastLineSize()
        {
            try
            {
                return lineWidthList.LastOrDefault();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.ToString());
                UnityEngine.Debug.LogError(text.transform.name + " : " + text.text);
                return 0;
            }
        }

        /// <summary>
        /// True if the string contains any ASCII digit.
        /// </summary>
        private bool IsNumber(string str)
        {
            foreach (char word in str)
            {
                if ('0' <= word && word <= '9')
                {
                    return true;
                }
            }

            return false;
        }

        //面積不平衡
        private bool IsUnBalance(string str, int startIndex, IList<UICharInfo> characters, float lineWidth, float readableWidth)
        {
            // Returns true, meaning the word should not be split, if the running width reaches the
            // target within the word's first two characters or with two or fewer characters left,
            // or never reaches it at all. For example, with a 6-letter word at index 10, crossing
            // at i = 11 gives true, at i = 12 gives false (4 characters left), and at i = 14 gives
            // true.
            for (var i = startIndex; i < (str.Length + startIndex) && i < characters.Count; i++)
            {
                var word = characters[i];
                lineWidth += word.charWidth;
                if (lineWidth >= readableWidth)
                {
                    return (i < (2 + startIndex)) || !(str.Length + startIndex - i > 2);
                }
            }

            return true;
        }

        /// <summary>
        /// Any character that is neither an ASCII digit nor blank counts, so punctuation also
        /// counts as a word character.
        /// </summary>
        private bool IsWord(char word)
        {
            return ('0' > word || word > '9') && !IsBlank(word);
        }

        private bool IsBlank(char word)
        {
            return word == '\n' || word == '\r' || word == ' ' || word == (char)8203; // (char)8203 -->> text.text.Replace("\n", "\n" + (char)8203);
        }
    }
}

/// <summary>
/// Sets sizeDelta so that the rect's size equals the requested size under the current anchors.
/// Example: a parent 800 wide with anchors 0 to 0.5 spans 400, so a width of 300 gives sizeDelta.x
/// = -100. Without a parent RectTransform, the parent size is taken as zero and sizeDelta equals
/// the size.
/// </summary>
public static class RectTransformEx
{
    public static void SetSizeWithCurrentAnchors(this RectTransform rectTransform, Vector2 size)
    {
        Vector2 parentSize = rectTransform.parent is RectTransform ? ((RectTransform)rectTransform.parent).rect.size : Vector2.zero;
        Vector2 anchorMax = rectTransform.anchorMax;
        Vector2 anchorMin = rectTransform.anchorMin;
        Vector2 sizeDelta = rectTransform.sizeDelta;
        sizeDelta.x = size.x - parentSize.x * (anchorMax.x - anchorMin.x);
        sizeDelta.y = size.y - parentSize.y * (anchorMax.y - anchorMin.y);
        rectTransform.sizeDelta = sizeDelta;
    }
}
