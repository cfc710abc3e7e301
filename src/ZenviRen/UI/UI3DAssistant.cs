/*
 * A drag-capable assistant for 3D objects; it requires a Collider and allows one per object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(Collider))]
    [DisallowMultipleComponent]
    [AddComponentMenu("MV/UI/UI3DAssistant")]
    public class UI3DAssistant : HandCardAssistant {}
}
