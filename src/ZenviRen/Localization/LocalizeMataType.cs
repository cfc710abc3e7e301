/*
 * Localization metadata kinds, numbered Version = 0 through FileName = 4.
 */
namespace ZenviRen.Localization
{
    public enum LocalizeMataType
    {
        Version,
        Comment,
        Feature,
        SortOrder,
        FileName,
    }
}
