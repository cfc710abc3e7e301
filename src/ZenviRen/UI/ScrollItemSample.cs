/*
 * Sample scroll list entry: its data carries an index, and the item shows that index as text,
 * creating a Text child when none exists.
 */
using UnityEngine;
using UnityEngine.UI;

using ZenviRen.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class SrollItemDataSample : IScrollItemData
    {
        public int Index;
    }


    public class ScrollItemSample : ScrollItem
    {
        public Text text;

        protected override void Awake()
        {
            base.Awake();

            // 編輯器作方便
            {
                // Creates a Text child at the item's local origin when none is found, so the
                // sample also works on a bare object.
                text = GetComponentInChildren<Text>();
                if (text == null)
                {
                    var textObj = new GameObject("Text");
                    textObj.transform.SetParent(transform);
                    textObj.transform.localPosition = Vector3.zero;
                    text = textObj.AddComponent<Text>();
                }
            }
        }

        public override void SetData(IScrollItemData data)
        {
            if (text == null)
                return;
            
            // data must be a SrollItemDataSample, since Index is read straight from the cast
            // result.
            FontManager.CheckDefaultFont(text).text = (data as SrollItemDataSample).Index.ToString();
        }

        /// <summary>
        /// This sample needs no per-scroll update.
        /// </summary>
        public override void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
        {
        }
    }
}
