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
}
