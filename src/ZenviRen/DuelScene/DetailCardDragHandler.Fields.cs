using UnityEngine;

namespace ZenviRen.DuelScene
{
    partial class DetailCardDragHandler
    {
        /// <summary>
        /// Neutral, then Ready on a press over a card of the detail popup, then Dragging once the
        /// pointer has moved far enough.
        /// </summary>
        enum State
        {
            Neutral,
            Ready,
            Dragging,
        }

        State state;

        DuelSceneMainModule main;
        UI.DetailCardModule detailCard;
        MyPlayerHandModule myHand;

        RectTransform rect;
        Camera worldCamera;

        HandCardBehaviour handCardBehaviour;
        RectTransform selectedRect;
        Vector2 handOrigin;
        Vector2 startPosition;
    }
}
