/*
 * A pointer-message assistant for canvas UI elements, one per object.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    [DisallowMultipleComponent]
    [AddComponentMenu("MV/UI/UGUIAssistant")]
    public class UGUIAssistant : MVUIAssistant { }
}
