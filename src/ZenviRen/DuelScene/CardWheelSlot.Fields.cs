/*
 * Gives CardWheelSlot its card view, its image effect and its current fade tween.
 */
using DG.Tweening;

namespace ZenviRen.DuelScene
{
    public partial class CardWheelSlot
    {
        CardViewImage cardView;
        UIEffect cardImageEffect;
        Tween fadeTween;
    }
}
