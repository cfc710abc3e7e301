using UnityEngine;

namespace ZenviRen.UI
{
    public partial class DetailCardAssistant
    {
        static readonly MVUIMessage.AssistBeginDrag beginDragMsg;
        static readonly MVUIMessage.AssistDrag dragMsg;
        static readonly MVUIMessage.AssistDrop dropMsg;

        /// <summary>
        /// The pointer's last position in the drag.
        /// </summary>
        Vector2 mousePosition;
    }
}
