/*
 * UI anchor points for effects, numbered Library = 0 through SlotLayer = 5; Library is the
 * default.
 */
using UnityEngine;
using UnityEngine.UI;
namespace ZenviRen.DuelScene {
    /// <summary>
    /// UI に表示するエフェクトの座標
    /// </summary>
    public enum EffectUIPosition {
        Library,
        ResourcesIcon,
        LifeGauge,
        FrontLayer,
        Root,
        SlotLayer,
    }
}
