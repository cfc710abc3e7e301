/*
 * Font purposes; Other is 0 and the default, Comics is 1.
 */
namespace ZenviRen.Localization
{
    public enum FontPurpose
    {
        Other,
        Comics,
    }
}
