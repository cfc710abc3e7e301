/*
 * Builds one test-menu button from a prefab, sets its color, label and popup marker, and on click
 * plays a click sound, disables the button, runs the supplied callback and then re-enables it. The
 * four factories differ only in the popup flag and in whether the callback is a plain action or
 * returns an IEnumerator. Plain actions are wrapped in a lambda that runs the action and returns
 * null, so the click handler has a single path for both kinds.
 */
using System;
using System.Collections;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal.TestMenu
{
    public class TestMenuItemButton : TestMenuItemBase
    {
        private readonly Button button;
        /// <summary>
        /// Never a null delegate from the factories; the plain-action wrappers return null from the
        /// call instead.
        /// </summary>
        private readonly Func<IEnumerator> onClickedAsync;

        public static TestMenuItemButton CreateButton(string name, Color buttonColor, Action onClicked)
        {
            return new TestMenuItemButton(name, buttonColor, false, () =>
            {
                onClicked();
                return null;
            });
        }

        public static TestMenuItemButton CreateButton(string name, Color buttonColor, Func<IEnumerator> onClickedAsync)
        {
            return new TestMenuItemButton(name, buttonColor, false, onClickedAsync);
        }
        
        public static TestMenuItemButton CreatePopupButton(string name, Color buttonColor, Action onClicked)
        {
            return new TestMenuItemButton(name, buttonColor, true, () =>
            {
                onClicked();
                return null;
            });
        }

        public static TestMenuItemButton CreatePopupButton(string name, Color buttonColor, Func<IEnumerator> onClickedAsync)
        {
            return new TestMenuItemButton(name, buttonColor, true, onClickedAsync);
        }

        private TestMenuItemButton(string name, Color buttonColor, bool isPopup, Func<IEnumerator> onClickedAsync)
        {
            var testMenuButtonPrefab = BundleResources.Load<GameObject>("Prefabs/UI/TestMenuItemButton");
            this.GameObject = UnityEngine.Object.Instantiate(testMenuButtonPrefab);
            this.GameObject.name = "TestMenuButton";

            // This local is the root Image and shadows the Button field; it is what buttonColor
            // tints.
            var button = this.GameObject.GetComponent<Image>();
            this.button = this.GameObject.GetComponent<Button>();

            // Relies on the prefab having at least two Text components in GetComponentsInChildren
            // order: the first is the label and the second the popup marker; fewer would throw
            // here.
            var texts = this.GameObject.GetComponentsInChildren<Text>();
            var buttonText = texts[0];
            var popupIcon = texts[1];

            button.color = buttonColor;
            this.button.onClick.AddListener(() => Chore.Execute(this.OnButtonClicked));
            buttonText.text = name;

            popupIcon.SetActive(isPopup);
            this.onClickedAsync = onClickedAsync;
        }

        private IEnumerator OnButtonClicked()
        {
            SoundModule.PlayUISound(UISound.Click);
            // Disabling blocks repeated clicks while the callback is still running.
            this.button.interactable = false;

            if (this.onClickedAsync != null)
            {
                yield return this.onClickedAsync();    
            }

            // The callback may destroy the menu; Unity's overloaded null check makes a destroyed
            // Button compare equal to null, so the re-enable is skipped then.
            if (this.button != null)
            {
                this.button.interactable = true;
            }
        }
    }
}
