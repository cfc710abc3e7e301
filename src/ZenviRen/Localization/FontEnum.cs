namespace ZenviRen.Localization
{
    /// <summary>
    /// Font variation enum.
    /// </summary>
    public enum FontEnum
    {
        /// <summary>
        /// Default is 0 and the value of an unset field.
        /// </summary>
        Default,
        AnimeAce2,
        BMDOHYEON,
        AmericanCaptain,
    }
}
