/*
 * Creates and looks up the buttons in the debug panel's scroll list. RegisterButton instantiates
 * the button prefab under scrollViewPortContent and sets its name, caption, click handler and
 * background color. GetButton finds one of those buttons again by GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using UnityEngine.Events;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
    partial class DebugPanelScrollView : MonoBehaviour
    {

        public void RegisterButton(string buttonName, UnityAction onClickFunction, Color buttonColor)
        {
            UnityEngine.GameObject newObject = Instantiate(debugButtonPrefap, new Vector3(0, 0, 0), debugButtonPrefap.transform.rotation);
            newObject.name = buttonName;
            // SetParent keeps the world transform by default, so scale, rotation and local z are
            // reset afterwards to sit flat in the list.
            newObject.transform.SetParent(scrollViewPortContent);
            newObject.transform.localScale = new Vector3(1, 1, 1);
            newObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            newObject.transform.SetLocalPositionZ(0);

            var button = newObject.GetComponent<Button>();
            button.onClick.AddListener(onClickFunction);

            var text = newObject.GetComponentInChildren<Text>();
            text.CheckDefaultFont().text = buttonName;

            // The prefab has to contain a child named "BG" with an Image, which receives the
            // color.
            var image = newObject.FindChildByName<Image>("BG");
            image.color = buttonColor;
        }

        public Button GetButton(string buttonName)
        {
            // This is a linear scan of the direct children, and it assumes each child has a
            // Button. With duplicate names the first match wins; if nothing matches it returns
            // null.
            foreach (Transform element in scrollViewPortContent)
            {
                Button button = element.gameObject.GetComponent<Button>();
                if (button.name == buttonName)
                    return button;
            }
            return null;
        }
    }
}
