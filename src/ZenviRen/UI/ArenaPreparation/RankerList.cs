/*
 * Shows the ranker list in a scroll view and scrolls to a requested entry once the data is set.
 */
using System.Collections;
using System.Collections.Generic;
using Melvezo;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RankerList : MVUIPartBehaviour
    {
        public class SetList : MessageBase
        {
            public List<IScrollItemData> List;
            public int startIndex;
        }
        [SceneObject("./")] private MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();
            scrollRect.Init();
        }

        [Handler]
        private IEnumerator Handler(SetList msg)
        {
            scrollRect.SetData(msg.List);
            // Waiting one fixed update gives the scroll view a frame after SetData before it is
            // asked to move.
            yield return WaitFor.FixedUpdate();
            // The first entry snaps to the front; any other start index is centered.
            scrollRect.MoveToItem(msg.startIndex, msg.startIndex == 0 ? MVScrollRect.SnapPosition.Front : MVScrollRect.SnapPosition.Center);
        }
    }
}
