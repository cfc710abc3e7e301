/*
 * Holds the selector box's horizontal and vertical scale, both 1 by default.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class SelectorBox
    {
        [SerializeField] float scaleX = 1f;
        [SerializeField] float scaleY = 1f;
    }
}
