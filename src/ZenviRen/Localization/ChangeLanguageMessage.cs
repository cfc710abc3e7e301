using Melvezo;

namespace ZenviRen.Localization
{
    /// <summary>
    /// Sent when LocalizationDataRepository.TargetLanguage is set, with the new language.
    /// </summary>
    public class ChangeLanguageMessage : MessageBase
    {
        public Language language;
    }
}
