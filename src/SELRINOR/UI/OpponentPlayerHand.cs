/*
 * Declares public layout, scale, drag and tween tuning values with defaults, including DOTween
 * eases. The class itself has no behaviour.
 */
using ZenviRen;
using ZenviRen.UI;
using EvtaRel.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SELRINOR.UI
{
    internal class OpponentPlayerHand : UIBehaviour
    {
        public Vector3 CenterPosition;
        public float CardAngle;
        public float CardGap;
        public bool EditMode;
        public float NoLibraryDuration = 0.4f;
        public Ease NoLibraryEase = Ease.OutBack;
        public float CardScale = 1f, HandScale = 0.9f;
        public float DragLimit = 10f;
        public float FocusDuration = 0.5f, FocusRatio = 1.2f;
        public Ease FocusEase = Ease.OutBounce;
    }
}
