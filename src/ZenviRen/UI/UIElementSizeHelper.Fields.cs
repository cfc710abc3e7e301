using UnityEngine;

namespace ZenviRen.UI
{
    public partial class UIElementSizeHelper
    {
        /// <summary>
        /// The mesh bounds found by the last ModifyMesh; null once applied.
        /// </summary>
        Rect? bounds;
    }
}
