/*
 * Supplies the event prefix: EventName, or the object's name when EventName is null or empty.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/UI/" + CLASS_NAME)]
    public partial class UIEventPrefix : MonoBehaviour
    {
        public string Prefix { get { return EventName.IsNullOrEmpty() ? name : EventName; } }
    }
} // namespace Melvezo
