using DG.Tweening;
using UnityEngine;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public partial class HandCardBehaviour
    {
        HandCard card;
        State state;

        RectTransform rect;
        RectTransform parentRect;
        CanvasGroup canvasGroup;
        Camera worldCamera;

        /// <summary>
        /// The card's resting point in the hand, and where it was taken when a drag began.
        /// </summary>
        Vector2 origin;
        Vector2 downPoint;
        float thresholdConst;

        ParticleSystem ghost;
        CanvasGroup ghostCanvasGroup;

        DetailCardModule detailCard;
        DuelSceneMainModule main;
        MyPlayerHandModule handModule;

        float selectedScale;
        float selectedDuration;
        Ease selectedEase;

        string synergy = string.Empty;
        GameObject synergyEffect;
    }
}
