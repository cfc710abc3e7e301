/*
 * Four corner placements for a character box; LeftTop is the zero default.
 */
namespace ZenviRen.Cutscene
{
    public enum CharacterBoxPlacement
    {
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
    }
}
