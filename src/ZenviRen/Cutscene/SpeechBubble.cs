/*
 * Lays out, sizes and animates a comic speech bubble. The Initialize overloads first pick the
 * bubble's background by type and by speaker, then load and style the text and split it into
 * tokens. AdjustText then grows, shrinks and changes the font size until the word-wrapped lines
 * fit inside the opaque pixels of the bubble sprite; InitializeTail points the tail at the
 * speaker. The tokens, hyphenator, tailImage, bubbleTexture and Size state is shared across these
 * steps, and Awake must have cached bubbleTexture before any layout runs. The Play methods scale
 * the bubble in or out through tweens keyed by the transform's hash, and PopInstant builds,
 * places, initializes and pops a bubble in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;
using NHyphenator;
using DG.Tweening;
using EvtaRel.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.CommonTools;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.AssetBundle;

namespace ZenviRen.Cutscene
{
    public partial class SpeechBubble : MonoBehaviour
    {
        #region Predefined

        #region Private Methods
        partial class TextInfo
        {
            /// <summary>
            /// Measures the font once so layout can sum widths without regenerating text. Each
            /// entry of characterWidths lines up with one character of the string passed in, so
            /// GetWidth(begin, end) can take string indexes of the concatenated tokens.
            /// </summary>
            public TextInfo(Language language, Text text_, string characters)
            {
                if (text_.font == null)
                    throw new ArgumentException("SpeechBubble.TextInfo: Font is null", nameof(text_));

                // Dividing by 1 leaves the measured sizes unchanged; every metric stays in the
                // generator's own units.
                const float FONT_SIZE = 1;

                TextGenerator reference = new TextGenerator();
                // Populating " \n " yields a space glyph and a first line, from which the space
                // width, line height and leading are read.
                reference.Populate(" \n ", text_.GetGenerationSettings(Vector2.zero));
                SpaceWidth = reference.characters[0].charWidth / FONT_SIZE;
                LineHeight = reference.lines[0].height / FONT_SIZE;
                Leading = reference.lines[0].leading / FONT_SIZE;
                SpaceCharacter = ' ';

                // Languages without word spacing join tokens with a zero-width space of width 0,
                // so breaking a line between tokens adds no visible gap.
                if (!language.IsWordSpacingLanguage())
                {
                    SpaceWidth = 0;
                    SpaceCharacter = '\u200B';
                }

                // The generator is reused for the real string, so its previous result is cleared
                // first.
                reference.Invalidate();
                reference.Populate(characters, text_.GetGenerationSettings(Vector2.zero));
                characterWidths = new float[reference.characters.Count];

                // EstimatedTextWidth is the width of the whole text laid out on one line;
                // AdjustTextInternal uses it for a quick capacity check.
                EstimatedTextWidth = 0;
                for (int i = 0; i < reference.characters.Count; i++)
                {
                    UICharInfo charInfo = reference.characters[i];
                    float charWidth = charInfo.charWidth / FONT_SIZE;
                    characterWidths[i] = charWidth;
                    EstimatedTextWidth += charWidth;
                }
            }

            public float EstimatedTextWidth
            {
                get;
                private set;
            }

            public float SpaceWidth
            {
                get;
                private set;
            }

            public float LineHeight
            {
                get;
                private set;
            }

            public float Leading
            {
                get;
                private set;
            }

            public char SpaceCharacter
            {
                get;
                private set;
            }

            /// <summary>
            /// Sums widths over the half-open range [begin, end); for example, widths 5, 7, 6 with
            /// begin 1 and end 3 give 13. Indexes must stay inside the measured string.
            /// </summary>
            public float GetWidth(int begin, int end)
            {
                float result = 0;
                for (int i = begin; i < end; i++)
                {
                    result += characterWidths[i];
                }
                return result;
            }
        }
        #endregion

        public partial struct FontSetting
        {
            #region Static Methods

            /// <summary>
            /// Languages without an entry fall back to the Korean template.
            /// </summary>
            public static FontSetting GetTemplate(Language language)
            {
                if (TEMPLATES.ContainsKey(language))
                    return TEMPLATES[language];
                else
                    return TEMPLATES[Language.Korean];
            }
            #endregion <<< END OF <Static Methods> <<<

            static FontSetting()
            {
                TEMPLATES = new EnumDictionary<Language, FontSetting>
                {

                    {   Language.English,
                            new FontSetting()
                            {
                            FontEnum = FontEnum.AnimeAce2,
                            FontStyle = FontStyle.Normal,
                            FontSize = 16,
                            LineSpacing = 1
                            }
                    },

                    {   Language.Korean,
                            new FontSetting()
                            {
                            FontEnum = FontEnum.Default,
                            FontStyle = FontStyle.Italic,
                            FontSize = 18,
                            LineSpacing = 0.75f
                            }
                    },
                };
            }
        }

        /// <summary>
        /// Characters that separate tokens. '\n' is left out on purpose, so a newline stays at the
        /// end of its token and AdjustTextInternal can detect it with EndsWith.
        /// </summary>
        private static readonly char[] DELIMITERS = new char[]
        {
            ' ',
            '\r',
            '\u00A0',
            '\u3000',
            '\u200B',
        };

        /// <summary>
        /// Full-width and ASCII marks after which Tokenize always cuts a token, for languages
        /// without word spacing.
        /// </summary>
        private static readonly char[] PUNCTUATION_MARKS = new char[]
        {
            '，', '．', '？', '！', '、', '。', '・', ',', '.', '?', '!',
        };

        /// <summary>
        /// Split never cuts just after a digit or one of these marks, so runs such as numbers,
        /// ranges or fractions stay together.
        /// </summary>
        private static readonly char[] CONTINUOUS_MARKS = new char[]
        {
            '-', '+', 'x', 'X', '/'
        };

        #endregion <<< END OF <Predefined> <<<

        #region Properties and Indexer

        /// <summary>
        /// All bubble limits below are fractions of the bubble sprite's pixel size. A 200x100
        /// texture gives MaxSize 400x200, MinSize 100x50 and DeltaSize 20x10.
        /// </summary>
        private Vector2 TextureSize
        {
            get
            {
                return new Vector2(bubbleTexture.width, bubbleTexture.height);
            }
        }

        private Vector2 MaxSize
        {
            get
            {
                return TextureSize * 2;
            }
        }

        private Vector2 MinSize
        {
            get
            {
                return TextureSize * 0.5f;
            }
        }

        private Vector2 DeltaSize
        {
            get
            {
                return TextureSize * 0.1f;
            }
        }

        /// <summary>
        /// Keeps the background and the text rect the same size, because IsInbound maps text-space
        /// positions through Size onto the bubble texture.
        /// </summary>
        private Vector2 Size
        {
            get
            {
                return backgroundTransform.sizeDelta;
            }
            set
            {
                backgroundTransform.sizeDelta = value;
                text.rectTransform.sizeDelta = value;
            }
        }

        private Camera MainCamera
        {
            get
            {
                // Falls back to the first camera when none is tagged main; this needs at least one
                // camera to exist.
                return Camera.main != null ? Camera.main : Camera.allCameras[0];
            }
        }

        public bool TextRaycastTarget
        {
            get
            {
                return text.raycastTarget;
            }
            set
            {
                text.raycastTarget = value;
            }
        }

        #endregion <<< END OF <Properties> <<<

        #region Unity Methods

        //=========================================================================================
        void Awake()
        {
            // Bubble instances are registered for their lifetime and unregistered in OnDestroy.
            GameSystem.RegisterObject(this);

            var bound = this.transform.FindChildByPath<Image>("Background/Bound");
            // Caches the bound sprite's texture. IsInbound samples its alpha with GetPixel, which
            // Unity allows only on textures readable from script.
            bubbleTexture = bound.sprite.texture;

            var animator = gameObject.GetOrAddComponent<Animator>();
            animator.runtimeAnimatorController = null;
        }

        //=========================================================================================
        void OnDestroy()
        {
            // Kills every tween that the Play methods stored under this transform's hash; the same
            // key is used in every ActiveTweenPool.Add call.
            ActiveTweenPool.Instance.Kill(this.transform.GetHashCode(), false);

            // Unregisters only while the system is still initialized, for example not during
            // shutdown.
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        #endregion <<< END OF <Unity Methods> <<<

        #region Public Methods
        public void Initialize(SpeechBubbleType? type, string speakerName, string text_, GameObject target_, float durationPerCharacter = 0.02f)
        {
            // With no target object there is nothing for the tail to point at, so the tail-less
            // overload is used and the tail is hidden.
            if (target_ != null)
            {
                Initialize(type, speakerName, text_, target_.transform.position, durationPerCharacter);
            }
            else
            {
                ForceChangeTypeBySpeaker(ref type, speakerName);
                Initialize(type, text_, durationPerCharacter);
            }
        }

        //=========================================================================================
        public void Initialize(SpeechBubbleType? type, string speakerName, string text_, Vector3 targetPosition, float durationPerCharacter = 0.02f)
        {
            ForceChangeTypeBySpeaker(ref type, speakerName);
            Initialize(type, text_, targetPosition, durationPerCharacter);
        }

        //=========================================================================================
        public void Initialize(SpeechBubbleType? type, string text_, Vector3 targetPosition, float durationPerCharacter = 0.02f)
        {
            // A null text keeps the text already on the component.
            text_ = text_ ?? this.text.text;
            InitializeType(type, text_);
            InitializeText(type, text_, durationPerCharacter);
            InitializeTail(targetPosition);
        }

        //=========================================================================================
        public void Initialize(SpeechBubbleType? type, string text_, float durationPerCharacter = 0.02f)
        {
            text_ = text_ ?? this.text.text;
            InitializeType(type, text_);
            InitializeText(type, text_, durationPerCharacter);
            // Tail-less variant: the bubble is laid out but its tail is hidden.
            tailImage.SetActive(false);
        }

        public void Initialize(SpeechBubbleType? type, string speakerName, string text_, float durationPerCharacter = 0.02f)
        {
            ForceChangeTypeBySpeaker(ref type, speakerName);
            Initialize(type, text_, durationPerCharacter);
        }

        /// <summary>
        /// Forces the Machine bubble for a fixed set of speaker names; any other name, including
        /// null, leaves type unchanged.
        /// </summary>
        private void ForceChangeTypeBySpeaker(ref SpeechBubbleType? type, string speakerName)
        {
            switch (speakerName)
            {
                case "IronManModel38TonyStark":
                case "IronManBlackAndGoldArmorTonyStark":
                case "IronManModel25TonyStark":
                case "HulkbusterArmor":
                    type = SpeechBubbleType.Machine;
                    break;
            }
        }

        //=========================================================================================
        void InitializeType(SpeechBubbleType? type, string text_)
        {
            // Deactivates every background variant. Before that, it remembers the Tail image of
            // the active one, so tailImage stays set even when type is null.
            for (int i = 0; i < backgroundTransform.childCount; i++)
            {
                var child = backgroundTransform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    var tailImage = child.FindChildByName<Image>("Tail");
                    if (tailImage != null)
                    {
                        this.tailImage = tailImage;
                    }
                }
                child.SetActive(false);
            }

            if (type.HasValue)
            {
                // Auto picks Shout when the text ends with an ASCII or full-width exclamation mark
                // and Talk otherwise; "Go!" gives Shout and "Go." gives Talk.
                if (type == SpeechBubbleType.Auto)
                {
                    if (text_.Length > 0 && "!！".IndexOf(text_[text_.Length - 1]) != -1)
                    {
                        type = SpeechBubbleType.Shout;
                    }
                    else
                    {
                        type = SpeechBubbleType.Talk;
                    }
                }

                // Background children are named exactly after SpeechBubbleType values, and the
                // tail is then taken from the selected child.
                Transform selected = this.backgroundTransform.Find(type.Value.ToString());
                selected.gameObject.SetActive(true);
                tailImage = selected.FindChildByName<Image>("Tail");
            }
        }

        //=========================================================================================
        void InitializeText(SpeechBubbleType? type, string text_, float durationPerCharacter = 0.02f)
        {
            Language language = LocalizationDataRepository.TargetLanguage;
            var font = this.text.CheckDefaultFont();
            // The text goes through Fix for the comics font before any measuring, so tokens and
            // widths are based on the fixed string.
            font.text = text_.Fix(FontPurpose.Comics, language);

            if (type.HasValue && type.Value == SpeechBubbleType.Machine)
            {
                this.text.color = new Color32(119, (byte)MIN_FONT_SIZE, 24, 255);
            }
            else
            {
                this.text.color = Color.black;
            }

            // The font template sets the starting font size; AdjustText may later lower it one
            // step at a time.
            var fontSetting = FontSetting.GetTemplate(language);
            this.text.SetText(language,
                    fontSetting.FontEnum, fontSetting.FontStyle,
                    fontSetting.FontSize, fontSetting.LineSpacing);

            var textAnimation = this.text.GetOrAddComponent<TextAnimation>();
            textAnimation.SetDurationPerCharacter(durationPerCharacter);

            this.tokens = Tokenize(this.text.text);
            // With no tokens there is nothing to lay out, so the bubble takes its minimum size
            // with empty text.
            if (tokens.Length == 0)
            {
                Size = MinSize;
                this.text.CheckDefaultFont().text = string.Empty;
                return;
            }

            // A hyphenator exists only for supported languages; when it is null, Hyphenate always
            // returns -1 and long words can only move whole to a new line.
            if (ResourceHyphenatePatternsLoader.IsSupport(language))
            {
                this.hyphenator = new Hyphenator(
                        new ResourceHyphenatePatternsLoader(language),
                        "-",
                        MIN_WORD_LENGTH,
                        4, false
                        );
            }

            AdjustText();
            // AdjustText may leave Size below MinSize after shrinking, so the size is clamped back
            // up here.
            Size = Vector2.Max(Size, MinSize);
        }

        //=========================================================================================
        IEnumerable<string> Split(string str, int desiredLength)
        {
            // Cuts desiredLength-sized chunks from the end while at least two chunks' worth
            // remains, then pops them back in order. For "abcdefghij" with length 4, 10 ≥ 8 cuts
            // "ghij" and leaves "abcdef" (6 < 8), so the output is "abcdef", "ghij". The first
            // piece is therefore always shorter than twice desiredLength.
            Stack<string> stack = new Stack<string>();

            while (str.Length >= desiredLength * 2)
            {
                int i = str.Length - desiredLength;
                // Moves the cut left past digits and continuous marks so a number is not split;
                // the condition i - 1 > 0 keeps at least one character on the left.
                while (i - 1 > 0 && (char.IsNumber(str[i - 1]) || Array.IndexOf(CONTINUOUS_MARKS, str[i - 1]) != -1))
                    i--;

                stack.Push(str.Substring(i));
                str = str.Remove(i);
            }
            stack.Push(str);

            while (stack.Count > 0)
            {
                yield return stack.Pop();
            }
        }

        //=========================================================================================
        string[] Tokenize(string text_)
        {
            // Appending a zero-width space after each newline makes the split end a token right at
            // the "\n", which stays on that token.
            text_ = text_.Replace("\n", "\n\u200B");

            var tokens = text_.Split(DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
            if (!LocalizationDataRepository.TargetLanguage.IsWordSpacingLanguage())
            {
                var result = new List<string>(tokens.Length);
                for (int i = 0; i < tokens.Length; i++)
                {
                    // desiredLength is not reset for the rest of a token after punctuation, so the
                    // text after the last mark is split with the last length computed.
                    int desiredLength = 4; // 보통 글자는 4글자씩 쪼개어 토큰화 한다.
                    var token = tokens[i];
                    // Each run of punctuation closes a piece, and each extra mark lengthens the
                    // chunk by one. For "abcdef!!ghijk", "abcdef!!" is split with length 4 into
                    // "abcd" and "ef!!", and "ghijk" (5 < 8) stays whole.
                    int j = token.IndexOfAny(PUNCTUATION_MARKS);
                    while (j != -1)
                    {
                        desiredLength = 3;
                        // 연속된 문장부호
                        while (j + 1 < token.Length && Array.IndexOf(PUNCTUATION_MARKS, token[j + 1]) != -1)
                        {
                            j++;
                            desiredLength++;
                        }
                        result.AddRange(Split(token.Substring(0, j + 1), desiredLength));
                        token = token.Substring(j + 1);
                        j = token.IndexOfAny(PUNCTUATION_MARKS);
                    }
                    result.AddRange(Split(token, desiredLength));
                }
                result.RemoveAll(StringExtMethod.IsNullOrEmpty);
                return result.ToArray();
            }

            return tokens;
        }

        //=========================================================================================
        void AdjustText()
        {
            Language language = LocalizationDataRepository.TargetLanguage;
            // Tokens are joined with no separator, so character indexes into this string match the
            // running charCount that AdjustTextInternal uses with TextInfo.GetWidth.
            string text_ = string.Concat(this.tokens);

            // Each pass of the outer loop tries one font size, remeasuring the text because widths
            // depend on it; if no bubble width up to MaxSize works, the font shrinks by one and
            // the search repeats.
            do
            {
                TextInfo textInfo = new TextInfo(language, this.text, text_);
                Size = MinSize;
                string newText;
                // First try: at MinSize with one line allowed, a result of 0 or below means the
                // text already fits, so it is accepted without any growing.
                if (AdjustTextInternal(out newText, textInfo, 1) <= 0)
                {
                    this.text.CheckDefaultFont().text = newText.Trim();
                    break;
                }

                // From here the bubble grows by DeltaSize; minSize and minAdjustText hold the best
                // fitting layout found so far, for use when shrinking overshoots.
                Vector2 delta = DeltaSize;
                Vector2 minSize = Size;
                string minAdjustText = this.text.text;

                int result;
                int loop = 1;
                do
                {
                    Size += delta;
                    result = AdjustTextInternal(out newText, textInfo, loop);
                    // int.MaxValue means more lines are needed than allowed; the growth is undone
                    // and one more line is allowed before retrying. The continue jumps to the loop
                    // condition, so the check against MaxSize still applies.
                    if (result == int.MaxValue)
                    {
                        Size -= delta;   //실패하면 원복
                        ++loop;
                        continue;
                    }
                    loop = 1;

                    if (result == 0)
                    {
                        this.text.CheckDefaultFont().text = newText;
                        return;
                    }
                    else if (result < 0)
                    {
                        // A negative result means the rect could hold more lines than were used.
                        // The layout is recorded as the best so far, and the search turns around
                        // to shrink in smaller steps.
                        minSize = Size;
                        minAdjustText = newText;
                        Vector2 deltaSize = DeltaSize;
                        delta = -new Vector2(deltaSize.x * 0.2f, delta.y * 0.1f);
                    }
                    else
                    {
                        // A positive result during shrinking means the bubble became too small, so
                        // the last recorded fit is restored; while still growing, a positive
                        // result just keeps the growth going.
                        if (delta.x < 0f || delta.y < 0f)
                        {
                            Size = minSize;
                            this.text.CheckDefaultFont().text = minAdjustText;
                            return;
                        }
                    }

                } while (Size.x < MaxSize.x);

                //폰트 크기를 줄인다.
                this.text.fontSize--;
            }
            while (this.text.fontSize > MIN_FONT_SIZE);
        }

        //=========================================================================================
        // Left to right (ASCII)
        // return : 1(error), 0(success), negative(need to more space), int.MaxValue(need to more line)
        int AdjustTextInternal(out string newText, TextInfo textInfo, int maxLineCount)
        {
            newText = string.Empty;

            // Number of whole lines the current height holds. With height 50, LineHeight 18 and
            // Leading 2 this is 2; with width 100, any text wider than 200 in total is rejected at
            // once with 1.
            int estimatedNumberOfLines = (int)(text.rectTransform.sizeDelta.y / (textInfo.LineHeight + textInfo.Leading));
            if (estimatedNumberOfLines * text.rectTransform.sizeDelta.x < textInfo.EstimatedTextWidth)
            {
                return 1;
            }

            // Greedy word wrap. Tokens are placed one by one on the current line, and each
            // candidate line rect is tested against the sprite's opaque area.
            int charCount = 0;
            int lineCount = 0;
            float currentLineWidth = 0;
            LinkedList<string> words = new LinkedList<string>(this.tokens);
            while (words.Count > 0)
            {
                if (lineCount > maxLineCount)
                    return int.MaxValue;

                string tryWord = words.First.Value;
                float tryWordWidth = textInfo.GetWidth(charCount, charCount + tryWord.Length);
                if (ValidateLineRect((maxLineCount * textInfo.LineHeight + (maxLineCount - 1) * textInfo.Leading) * 0.5f - lineCount * (textInfo.LineHeight + textInfo.Leading),
                                     currentLineWidth + tryWordWidth,
                                     textInfo.LineHeight))
                {
                    // A separator is appended after every token, and a later break or the final
                    // trim replaces or removes it.
                    newText += tryWord + textInfo.SpaceCharacter;
                    charCount += tryWord.Length;
                    // 개행이면 초기화
                    if (tryWord.EndsWith("\n"))
                    {
                        lineCount++;
                        currentLineWidth = 0;
                    }
                    // 개행이 아니면 다음토큰과 이어 붙여본다.
                    else
                    {
                        currentLineWidth += tryWordWidth + textInfo.SpaceWidth;
                    }
                    words.RemoveFirst();
                }
                else
                {
                    // 영문일때는 포지션을 찾아서 자른다.
                    int hyphenateIndex = Hyphenate(tryWord.Replace("\n", string.Empty));
                    if (hyphenateIndex != -1)
                    {
                        var subword0 = tryWord.Substring(0, hyphenateIndex);
                        float subword0Width = textInfo.GetWidth(charCount, charCount + hyphenateIndex);
                        if (ValidateLineRect((maxLineCount * textInfo.LineHeight + (maxLineCount - 1) * textInfo.Leading) * 0.5f - lineCount * (textInfo.LineHeight + textInfo.Leading),
                                             currentLineWidth + subword0Width,
                                             textInfo.LineHeight))
                        {

                            newText = newText + subword0 + "-\n";
                            charCount += hyphenateIndex;
                            words.First.Value = tryWord.Substring(hyphenateIndex);
                            lineCount += 1;
                            currentLineWidth = 0;
                            continue;
                        }
                    }

                    // If the word doesn't fit even at the start of an empty line, no layout is
                    // possible at this size, and 1 is returned.
                    if (newText.IsNullOrEmpty() || newText.EndsWith("\n"))
                        return 1;
                    else
                    {
                        // Turns the trailing separator into a line break and retries the same word
                        // on the next line.
                        newText = newText.Substring(0, newText.Length - 1) + '\n';
                        lineCount += 1;
                        currentLineWidth = 0;
                    }
                }
            }

            // Drops the final separator and counts the last unfinished line; text ending right
            // after a newline token still ends with the separator and is counted here too.
            if (newText.Length > 0 && newText[newText.Length - 1] == textInfo.SpaceCharacter)
            {
                newText = newText.Remove(newText.Length - 1);
                lineCount++;
            }

            if (lineCount > maxLineCount)
                return int.MaxValue;

            // Returns lineCount minus estimatedNumberOfLines. It is negative when fewer lines were
            // used than the rect holds, and positive when more were used.
            if (lineCount == estimatedNumberOfLines)
                return 0;
            else
            {
                int result = estimatedNumberOfLines - lineCount;
                return -result;
            }
        }

        //=========================================================================================
        int Hyphenate(string token)
        {
            int hyphenateIndex = -1;
            // Only words without a '-' and with a leading run of ASCII letters longer than
            // MIN_WORD_LENGTH are hyphenated. The result is the position of the first inserted
            // hyphen, which is the length of the first segment.
            if (this.hyphenator != null && !token.Contains("-"))
            {
                Match match = Regex.Match(token, @"^[a-zA-Z]+");
                if (match.Success && match.Length > MIN_WORD_LENGTH)
                {
                    string hyphenatedWord = this.hyphenator.HyphenateText(token);
                    hyphenateIndex = hyphenatedWord.IndexOf('-');
                }
            }
            return hyphenateIndex;
        }

        //=========================================================================================
        bool IsInbound(Vector2 localPosition)
        {
            // Maps a position relative to the bubble center onto a texture pixel. With Size
            // 200x100, texture 100x50 and point (50, -25): x = (0.25+0.5)*100 = 75 and y =
            // (-0.25+0.5)*50 = 12.5, which becomes pixel (75, 12).
            float x = (localPosition.x / Size.x + 0.5f) * TextureSize.x;
            float y = (localPosition.y / Size.y + 0.5f) * TextureSize.y;

            Color color = bubbleTexture.GetPixel((int)x, (int)y);
            // A pixel counts as inside the bubble when it is more than half opaque.
            return color.a > 0.5f;
        }

        //=========================================================================================
        bool ValidateLineRect(float rectTop, float rectWidth, float rectHeight)
        {
            // A line fits only if all four corners of its rect, centered horizontally and hanging
            // down from rectTop, land on opaque pixels.
            Vector2[] corners = new Vector2[] {
                new Vector2(-rectWidth / 2, rectTop),
                new Vector2(-rectWidth / 2, rectTop - rectHeight),
                new Vector2(rectWidth / 2, rectTop),
                new Vector2(rectWidth / 2, rectTop - rectHeight)
            };

            foreach (var corner in corners)
            {
                if (!IsInbound(corner))
                    return false;
            }
            return true;
        }

        //=========================================================================================
        void InitializeTail(Vector3 targetPosition)
        {
            // Resets the rotation and offset so the tail's screen position is measured from its
            // default spot.
            tailImage.rectTransform.localRotation = Quaternion.identity;

            tailImage.rectTransform.anchoredPosition = Vector2.zero;
            Vector2 targetScreenPoint = MainCamera.WorldToScreenPointAndResolveIfReversed(targetPosition);
            Vector2 tailScreenPosition = MainCamera.WorldToScreenPointAndResolveIfReversed(tailImage.rectTransform.position);
            var totalForceVector = targetScreenPoint - tailScreenPosition;
            float magnitude = totalForceVector.magnitude;

            // target 으로 솟은 힘
            Vector3 force = ((Vector3)totalForceVector).normalized;
            // A target at the tail's own screen position gives no direction, so the tail is
            // hidden.
            if (force == Vector3.zero)
            {
                tailImage.SetActive(false);
                return;
            }
            tailImage.SetActive(true);
            tailImage.SetNativeSize();

            // Rotates the tail so that its local down direction points at the target.
            tailImage.rectTransform.localRotation = Quaternion.FromToRotation(-Vector3.up, force);

            // y축 강제로 정렬 (-up 방향)
            Vector3[] corners = new Vector3[4];
            // Indexes 1 and 2 of GetWorldCorners are the top-left and top-right corners, which
            // form the tail's base where it joins the bubble.
            tailImage.rectTransform.GetWorldCorners(corners);
            corners[1] = this.transform.InverseTransformPoint(corners[1]);
            corners[2] = this.transform.InverseTransformPoint(corners[2]);

            // The base slides outward along the force in steps of one sixth of the tail sprite's
            // height while both base corners stay on opaque pixels. The loop stops once the
            // distance passes half the bubble's diagonal.
            float unitLength = tailImage.sprite.rect.height;
            float unit = unitLength / 6;
            int i = 0;
            // 무한루프 방어
            float maxForceLength = Size.magnitude / 2;
            while (IsInbound(corners[1] + (force * unit * (i + 1)))
                   && IsInbound(corners[2] + (force * unit * (i + 1))))
            {
                ++i;

                if (unit * i > maxForceLength)
                {
                    Debug.LogError("무한 루프 감지: 말풍선 꼬리를 초기화 할 수 없습니다.");
                    break;
                }
            }

            // 꼬리 보정
            float attachedLength = unit * i;
            // extendedLength is how far the tail tip reaches once the base is placed at
            // attachedLength.
            float extendedLength = attachedLength + unitLength;

            // 꼬리가 대상이 가려지지 않도록 fillAmount를 수정
            if (magnitude < extendedLength)
            {
                attachedLength -= extendedLength - magnitude;
                tailImage.fillAmount = (unitLength + attachedLength) / unitLength;
            }

            // a is the distance from the pivot to the top edge, so the final offset places the
            // tail's base at attachedLength along the force.
            float a = unitLength * (1 - tailImage.rectTransform.pivot.y);
            tailImage.rectTransform.anchoredPosition = force * (attachedLength - a);
        }

        public void CompleteTextAnimation()
        {
            // Uses GetComponent rather than GetOrAddComponent, so the call does nothing when no
            // text animation was ever set up.
            var textAnimation = this.text.GetComponent<TextAnimation>();
            if (textAnimation != null)
            {
                textAnimation.Complete();
            }
        }

        public void PlayAppearance(bool hasSound = true)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;

            // Takes the lock twice: one lock is released when the scale tween completes and the
            // other when the text animation completes, so each Lock has its own Free.
            CutsceneController.Lock("SpeechBubble.PlayAppearance");

            // Starts from zero scale on X and Y while keeping Z at 1, then grows to full size.
            transform.localScale = new Vector3(0, 0, 1);
            Tweener tweener = transform.DOScale(1, duration).SetEase(ease).OnComplete(() => CutsceneController.Free("SpeechBubble.PlayAppearance"));
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), tweener);

            CutsceneController.Lock("SpeechBubble.PlayAppearance");

            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play(() => CutsceneController.Free("SpeechBubble.PlayAppearance"));

            if (hasSound)
            {
                SoundModule.PlaySoundGroup("UI_Dialogue");
            }
        }

        /// <summary>
        /// 주의: 개발 전용입니다. 함부로 사용하지 마세요.
        /// </summary>
        /// <param name="hasSound"></param>
        public void PlayAppearanceWithoutLockCutsceneController(bool hasSound = true)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;
            // Same animation as PlayAppearance, but without the lock and free calls.
            transform.localScale = new Vector3(0, 0, 1);
            Tweener tweener = transform.DOScale(1, duration).SetEase(ease);
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), tweener);

            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play();

            if (hasSound)
            {
                SoundModule.PlaySoundGroup("UI_Dialogue");
            }
        }

        public Tween PlayDisappearance(bool isAutoDestroy = true, Action onComplete = null)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDownEase;

            CutsceneController.Lock("SpeechBubble.PlayDisappearance");

            // Forces full scale first so the shrink always starts from the same size.
            this.transform.localScale = new Vector3(1, 1, 1);
            // On completion, the lock is freed first, the object is destroyed if requested, and
            // then the caller's callback runs.
            var disappearanceTween = transform.DOScale(new Vector3(0, 0, 1), duration).SetEase(ease).OnComplete(() =>
               {
                   CutsceneController.Free("SpeechBubble.PlayDisappearance");

                   if (isAutoDestroy)
                       Destroy(this.gameObject);

                   if (onComplete != null)
                       onComplete();

               });
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), disappearanceTween);
            // Returns the tween so callers can chain on it or wait for it.
            return disappearanceTween;
        }

        /// <summary>
        /// 주의: 개발 전용입니다. 함부로 사용하지 마세요.
        /// </summary>
        public Tween PlayDisappearanceWithoutLockCutsceneController(bool isAutoDestroy = true, Action onComplete = null)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDownEase;

            // Same as PlayDisappearance, but without the lock and free calls.
            this.transform.localScale = new Vector3(1, 1, 1);
            var disappearanceTween = transform.DOScale(new Vector3(0, 0, 1), duration).SetEase(ease).OnComplete(() =>
               {
                   if (isAutoDestroy)
                       Destroy(this.gameObject);
                   if (onComplete != null)
                       onComplete();
               });
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), disappearanceTween);
            return disappearanceTween;
        }

        public void SkipTextAnimation()
        {
            // Adds the component if missing, unlike CompleteTextAnimation.
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Skip();
        }

        public void PlayPop(float holdDuration)
        {
            SoundModule.PlaySoundGroup("UI_Dialogue");

            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var appearEase = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;
            var disappearEase = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDownEase;

            // One sequence holds the appear, hold and disappear steps. The text animation starts
            // at once, outside the sequence.
            var tween = DOTween.Sequence();

            // BaseSetting
            transform.localScale = Vector3.zero;

            // Scale
            tween.Append(transform.DOScale(1, duration).SetEase(appearEase));

            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play();

            // A negative hold duration leaves the bubble on screen at full size; it is not shrunk
            // or destroyed.
            if (holdDuration >= 0)
            {
                tween.AppendIntervalFix(holdDuration);
                tween.Append(transform.DOScale(Vector3.zero, duration).SetEase(disappearEase).OnComplete(() => GameObject.Destroy(this.gameObject)));
            }

            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), tween);
        }
        #endregion

        public static SpeechBubble PopInstant(Canvas canvas, CardViewType cardViewType, string cardName, string speech, Transform speakerTransform, float duration = -1)
        {
            // 하드 코딩
            const string SPEECH_BUBBLE_PREFAB = "Prefabs/Cutscene/SpeechBubble";

            var prefab = BundleResources.Load<SpeechBubble>(SPEECH_BUBBLE_PREFAB);
            // "Me" is swapped for the player's avatar name before the card data lookups.
            if (cardName == "Me")
            {
                AssetBundleManager.FindPlayerAvatarName(ref cardName);
            }
            var localization = CardDataRepository.FindCardViewData(cardName, cardViewType);

            Vector2 characterOffset = localization.CharacterOffset.ToVector2();
            Vector2 characterScale = localization.CharacterScale.ToVector2();
            Vector2 relativeOffset = CardDataRepository.FindCardViewFaceData(cardName).FacePosition.ToVector2();

            // The speech point is the card's face position scaled by the character scale, plus the
            // character offset, plus the speaker rect's center when the speaker has one.
            Vector2 additionalOffset = Vector2.Scale(relativeOffset, characterScale) + characterOffset;
            var rectTransform = speakerTransform.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                additionalOffset += rectTransform.rect.center;
            }

            Vector3 characterPosition = speakerTransform.TransformPoint(additionalOffset);
            Vector3 screenPoint = canvas.GetCanvasPosition(characterPosition);
            ParseAndTrimOption(ref speech, out SpeechBubbleType type, out float holdDuration);
            // A positive duration argument overrides any hold time parsed from the speech.
            if (duration > 0)
                holdDuration = duration;

            var bubbleOffset = PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            // Each axis gets the negated sign of the canvas position, so the offset points away
            // from that side. A point at (120, -40) gives a sign of (-1, 1), and Mathf.Sign(0) is
            // 1.
            var sign = -new Vector2(Mathf.Sign(screenPoint.x), Mathf.Sign(screenPoint.y));

            // 인스턴스 생성
            SpeechBubble bubble = Instantiate<SpeechBubble>(prefab, canvas.transform);

            bubble.transform.localPosition = screenPoint + Vector3.Scale((Vector3)sign, bubbleOffset);
            bubble.transform.localRotation = Quaternion.identity;
            bubble.transform.localScale = Vector3.one;
            // The world-space speech point is also the tail's target.
            bubble.Initialize(type, cardName, speech, characterPosition);
            bubble.PlayPop(holdDuration);
            return bubble;
        }

        public static SpeechBubble PopInstant(Transform parent, CardView cardView, string speech, Vector2 additionalOffset)
        {
            // 하드 코딩
            const string SPEECH_BUBBLE_PREFAB = "Prefabs/Cutscene/SpeechBubble";

            var prefab = BundleResources.Load<SpeechBubble>(SPEECH_BUBBLE_PREFAB);

            // Without a card view the parent's position is used and the speaker name stays null,
            // which matches no name in ForceChangeTypeBySpeaker.
            Vector3 characterPosition = parent.position;
            string cardName = null;
            if (cardView != null)
            {
                cardName = (cardView.GetCardInfo()).CardName;
                characterPosition = cardView.GetFaceWorldPosition();
            }

            var camera = Camera.main;
            if (camera == null)
                camera = Camera.allCameras[0];

            var screenPoint = camera.WorldToViewportPoint(characterPosition);
            // Shifting the viewport point by 0.5 puts the origin at the screen center, so the
            // signs below tell which side of the screen the speaker is on.
            screenPoint -= new Vector3(0.5f, 0.5f);

            ParseAndTrimOption(ref speech, out SpeechBubbleType type, out float holdDuration);
            var bubbleOffset = PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            var sign = -new Vector2(Mathf.Sign(screenPoint.x), Mathf.Sign(screenPoint.y));

            // 인스턴스 생성
            SpeechBubble bubble = Instantiate<SpeechBubble>(prefab, parent);

            bubble.transform.localPosition = Vector2.Scale(sign, bubbleOffset);
            bubble.transform.localRotation = Quaternion.identity;
            bubble.transform.localScale = Vector3.one;
            bubble.Initialize(type, cardName, speech, characterPosition);
            bubble.PlayPop(holdDuration);

            // The extra offset is applied after Initialize and PlayPop.
            bubble.transform.localPosition += new Vector3(additionalOffset.x, additionalOffset.y);
            return bubble;
        }

        #region Static methods
        /// <summary>
        /// Reads options from the first "[...]" and returns the speech after the ']'.
        /// "[Shout,1.5]Hello" gives Shout, 1.5 and "Hello"; any text before '[' is dropped too.
        /// Without a '[' before the first ']', the defaults Auto and 2.0 are kept and the speech is
        /// unchanged.
        /// </summary>
        public static void ParseAndTrimOption(ref string speech, out SpeechBubbleType type, out float holdDuration)
        {
            type = SpeechBubbleType.Auto;
            holdDuration = 2.0f;

            int beginIndex = speech.IndexOf('[') + 1;
            int endIndex = speech.IndexOf(']');
            if (beginIndex < endIndex && beginIndex > 0)
            {
                string option = speech.Substring(beginIndex, endIndex - beginIndex);
                // Splits on full-width and ASCII marks, but a '.' separates only when a digit does
                // not both precede and follow it, so "1.5" stays one token.
                var tokens = Regex.Split(option, @"[，．？！、。・,?!]|\.(?!\d)|(?<!\d)\.");
                foreach (var token in tokens)
                {
                    if (token.Length == 0)
                        continue;
                    // Tokens are handled in order. A failed parse resets the hold to 2.0, so
                    // "[1.5,Shout]" ends with 2.0 while "[Shout,1.5]" keeps 1.5.
                    bool parsed = float.TryParse(token, out holdDuration);
                    if (!parsed)
                    {
                        holdDuration = 2.0f;
                        type = token.Parse<SpeechBubbleType>();
                    }
                }
                speech = speech.Substring(endIndex + 1);
            }
        }
        #endregion
    }
}
