/*
 * A scroll row: a settable Index, data through SetData, and updates from MVScrollRect.
 */
using System;
using UnityEngine;

namespace ZenviRen.UI {
    public interface IScrollItem {
        int Index { get; set; }
        void SetData(IScrollItemData data);
        void UpdateItem(MVScrollRect.ScrollUpdateData updateData);
    }
}
