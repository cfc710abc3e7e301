/*
 * Background choices for a character box; BattlefieldBackground is the zero default.
 */
namespace ZenviRen.Cutscene
{
    public enum CharacterBoxBackgroundType
    {
        BattlefieldBackground,
        Color,
        Image,
    }
}
