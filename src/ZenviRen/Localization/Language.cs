/*
 * Ten languages numbered English = 0 through Portuguese = 9; English is the zero default.
 */
namespace ZenviRen.Localization
{
    /// <summary>
    /// Language enum.
    /// </summary>
    public enum Language
    {
        English,
        Korean,
        Traditional_Chinese,
        Simplified_Chinese,
        Japanese,
        German,
        Spanish,
        French,
        Thai,
        Portuguese,
    }
}
