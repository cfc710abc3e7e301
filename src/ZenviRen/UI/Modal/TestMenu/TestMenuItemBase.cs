/*
 * Base type for test menu rows, plus a separator row that is an empty RectTransform used as
 * spacing.
 */
using UnityEngine;

namespace ZenviRen.UI.Modal.TestMenu
{
    public abstract class TestMenuItemBase
    {
        /// <summary>
        /// The item's row, put under the menu's list by the popup.
        /// </summary>
        public GameObject GameObject { get; protected set; }
    }


    public partial class TestMenuItemSeparator : TestMenuItemBase
    {
        /// <summary>
        /// Width is fixed at 10 and the height sets the gap, so the default creates a 10 by 10
        /// spacer.
        /// </summary>
        protected TestMenuItemSeparator(float height)
        {
            GameObject = new GameObject("TestMenuItemSeparator");
            var rect = GameObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(10, height);
        }

        public static TestMenuItemSeparator CreateSeparator(float height = 10)
        {
            return new TestMenuItemSeparator(height);
        }
    }
}
