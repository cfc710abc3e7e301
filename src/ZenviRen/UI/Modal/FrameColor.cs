using UnityEngine;
using DG.Tweening;
using EvtaRel.Data;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Modal { 
    /// <summary>
    /// GrayBlue is 0 and the default. Red is 1.
    /// </summary>
    public enum FrameColor {
        ///<summary> DetailCardPopup에서 회색/파랑색 용</summary>
        GrayBlue,
        ///<summary> TierInfo에서 레드컬러 용</summary>
        Red
    }
}
