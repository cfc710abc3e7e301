/*
 * Abstract base for scroll list items. It holds an Index that starts at -1 and requires subclasses
 * to implement SetData. Its UpdateItem has an empty default that subclasses may override.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    public abstract class ScrollItem : MVUIPartBehaviour, IScrollItem
    {
        int index = -1;

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public abstract void SetData(IScrollItemData scrollData);

        public virtual void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
        {
        }
    }
}
