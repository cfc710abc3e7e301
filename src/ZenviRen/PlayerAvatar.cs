/*
 * Six avatars, three male then three female; PlayerMale01 is the zero default.
 */
namespace ZenviRen
{
    /// <summary>
    /// プレイヤーアバターの種類
    /// </summary>
    public enum PlayerAvatar
    {
        PlayerMale01,
        PlayerMale02,
        PlayerMale03,
        PlayerFemale01,
        PlayerFemale02,
        PlayerFemale03,
    }
}
