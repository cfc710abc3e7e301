/*
 * Creates a test-menu row that shows a single text from a prefab; SetText later changes that
 * string through the Text kept at construction.
 */
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal.TestMenu
{
    public class TestMenuItemText : TestMenuItemBase
    {
        private readonly Text label;

        public static TestMenuItemText CreateText(string text)
        {
            return new TestMenuItemText(text);
        }

        private TestMenuItemText(string text)
        {
            var prefab = BundleResources.Load<GameObject>("Prefabs/UI/TestMenuItemText");
            this.GameObject = UnityEngine.Object.Instantiate(prefab);
            this.GameObject.name = "TestMenuText";
            // The Text must sit on the prefab root, because GetComponent does not search children.
            this.label = this.GameObject.GetComponent<Text>();
            this.label.text = text;
        }

        public void SetText(string text)
        {
            this.label.text = text;
        }
    }
}
