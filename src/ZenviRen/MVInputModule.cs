/*
 * When a scene load finishes, copies the configured drag thresholds onto the scene's "EventSystem"
 * object. The general threshold goes to its EventSystem component. The horizontal and vertical
 * thresholds go to its MVStandaloneInputModule. Each component is set only if it is found.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen
{
    public class MVInputModule : InputModule
    {
        public int DragThreshold = 5;
        /// <summary>
        /// Only MVStandaloneInputModule uses these per-axis values, not the EventSystem.
        /// </summary>
        public int DragThresholdHorizontal = 5;
        public int DragThresholdVertical = 5;

        [Handler]
        void OnHandle(MVSceneLoadModule.LoadCompleted msg)
        {
            GameObject eventSystemObj = GameObjectEx.Find("EventSystem");
            EventSystem eventSys = eventSystemObj.GetComponent<EventSystem>();
            if (eventSys != null)
            {
                eventSys.pixelDragThreshold = DragThreshold;
            }
            MVStandaloneInputModule inputModule = eventSystemObj.GetComponent<MVStandaloneInputModule>();
            if (inputModule != null)
            {
                inputModule.PixelDragThresholdHorizontal = DragThresholdHorizontal;
                inputModule.PixelDragThresholdVertical = DragThresholdVertical;
            }
        }
    }
}
