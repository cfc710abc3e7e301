namespace ZenviRen.Data
{
    /// <summary>
    /// A tip shown on the loading screens: the localization key of its sentence.
    /// </summary>
    public class TipSentenceData
    {
        public string SentenceKey;
    }
}
