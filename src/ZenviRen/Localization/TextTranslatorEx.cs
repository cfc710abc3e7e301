using UnityEngine.UI;
using ZenviRen.Localization;

/// <summary>
/// In the global namespace: its callers in every namespace use it without a using.
/// </summary>
public static class TextTranslatorEx
{
    /// <summary>
    /// Shows the key's text, formatted with args, and keeps it translated: the Text's
    /// TextTranslator, added when missing, translates it again on each language change.
    /// </summary>
    public static void SetTextTranslator(this Text text, string localizeKey, params object[] args)
    {
        var translator = text.GetComponent<TextTranslator>();
        if (translator == null)
            translator = text.gameObject.AddComponent<TextTranslator>();
        translator.SetTextTranslator(text, localizeKey, args);
    }

    /// <summary>
    /// Shows the Text in that font whenever the language is the given one.
    /// </summary>
    public static void SetTextData(this Text text, Language language, FontEnum font)
    {
        var translator = text.GetComponent<TextTranslator>();
        if (translator == null)
            translator = text.gameObject.AddComponent<TextTranslator>();
        var textData = new TextData(text);
        textData.font = FontManager.FindFont(font, language);
        translator.SetTextData(language, textData);
    }

    /// <summary>
    /// Gives the Text that font, style, size and line spacing, now and whenever the language is
    /// the given one.
    /// </summary>
    public static void SetText(this Text text, Language language, FontEnum font, UnityEngine.FontStyle fontStyle, float fontSize, float lineSpacing)
    {
        var translator = text.GetComponent<TextTranslator>();
        if (translator == null)
            translator = text.gameObject.AddComponent<TextTranslator>();
        var textData = new TextData(text);
        textData.font = FontManager.FindFont(font, language);
        textData.fontStyle = fontStyle;
        textData.fontSize = (int)fontSize;
        textData.lineSpacing = lineSpacing;
        translator.SetTextData(language, textData);
        if (textData.font != null)
            textData.SetText(text, language);
    }

    /// <summary>
    /// The key's text in the current language; null for an unknown key.
    /// </summary>
    public static string TranslateText(this string localizeKey)
    {
        return ZenviRen.Data.DB.LocalizationDataRepository.TranslateText(localizeKey);
    }
}
