/*
 * Builds a test-menu form row from a prefab with a label, an optional dropdown, an optional input
 * field and a button. Every factory funnels into one private constructor that takes a two-string
 * callback. Single-value and plain-action variants wrap the caller's delegate, ignoring the string
 * they don't need and returning null for plain actions. A dropdown is shown only when an item list
 * is given, and the input field only when non-null placeholder text is given. On click the form
 * reads the dropdown's caption text and the input's text and passes both to the callback, keeping
 * the button disabled until it finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal.TestMenu
{
    public class TestMenuItemForm : TestMenuItemBase
    {
        /// <summary>
        /// Taken as the first Text found by GetComponentInChildren on the prefab, so the label must
        /// come before any other Text in that search.
        /// </summary>
        public readonly Text LabelText;
        public readonly Dropdown Dropdown;
        public readonly InputField InputField;
        
        private readonly Button button;
        /// <summary>
        /// Receives the dropdown caption first and the input text second.
        /// </summary>
        private readonly Func<string, string, IEnumerator> onClickedAsync;

        public static TestMenuItemForm CreateFormWithDropdown(string label, List<string> dropdownItems, string buttonName, Color buttonColor, Action<string> onClicked)
        {
            return new TestMenuItemForm(label, dropdownItems, null, buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                onClicked(dropdownText);
                return null;
            });
        }

        public static TestMenuItemForm CreateFormWithDropdown(string label, List<string> dropdownItems, string buttonName, Color buttonColor, Func<string, IEnumerator> onClickedAsync)
        {
            return new TestMenuItemForm(label, dropdownItems, null, buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                return onClickedAsync(dropdownText);
            });
        }
        
        public static TestMenuItemForm CreateFormWithInputField(string label, string fieldText, string buttonName, Color buttonColor, Action<string> onClicked)
        {
            return new TestMenuItemForm(label, null, fieldText, buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                onClicked(inputFieldText);
                return null;
            });
        }

        public static TestMenuItemForm CreateFormWithInputField(string label, string fieldText, string buttonName, Color buttonColor, Func<string, IEnumerator> onClickedAsync)
        {
            return new TestMenuItemForm(label, null, fieldText, buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                return onClickedAsync(inputFieldText);
            });
        }
        
        public static TestMenuItemForm CreateFormWithDropdownAndInputField(string label, List<string> dropdownItems, string fieldText, string buttonName, Color buttonColor, Action<string, string> onClicked)
        {
            return new TestMenuItemForm(label, dropdownItems, fieldText, buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                onClicked(dropdownText, inputFieldText);
                return null;
            });
        }

        public static TestMenuItemForm CreateFormWithDropdownAndInputField(string label, List<string> dropdownItems, string fieldText, string buttonName, Color buttonColor, Func<string, string, IEnumerator> onClickedAsync)
        {
            return new TestMenuItemForm(label, dropdownItems, fieldText, buttonName, buttonColor, onClickedAsync);
        }

        /// <summary>
        /// Reuses the input field as a search box with placeholder "filter" and moves it first
        /// among its siblings.
        /// </summary>
        public static TestMenuItemForm CreateFormWithFilterDropdown(string label, List<string> dropdownItems,
            string buttonName, Color buttonColor, Action<string> onClicked)
        {
            var form = new TestMenuItemForm(label, dropdownItems, "filter", buttonName, buttonColor, (dropdownText, inputFieldText) =>
            {
                onClicked(dropdownText);
                return null;
            });

            form.InputField.transform.SetAsFirstSibling();
            form.InputField.onValueChanged.AddListener(value =>
            {
                // Each change filters the original list captured here, not the current options, so
                // deleting characters brings items back. For items Alpha, Beta and Gamma, typing
                // "ga" keeps only Gamma; empty text keeps every item because IndexOf of an empty
                // string returns 0.
                form.SetDropdownItems(dropdownItems.Where(item => item.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0).ToList());
            });

            return form;
        }
        
        private TestMenuItemForm(string label, List<string> dropdownItems, string fieldHolderText, string buttonName, Color buttonColor, Func<string, string, IEnumerator> onClickedAsync)
        {
            var prefab = BundleResources.Load<GameObject>("Prefabs/UI/TestMenuItemForm");
            this.GameObject = UnityEngine.Object.Instantiate(prefab);
            this.GameObject.name = "TestMenuForm";

            this.LabelText = this.GameObject.GetComponentInChildren<Text>();
            this.LabelText.text = label;

            this.Dropdown = this.GameObject.GetComponentInChildren<Dropdown>();
            this.InputField = this.GameObject.GetComponentInChildren<InputField>();
            // The first Text under the input field receives fieldHolderText; null also reaches
            // here for forms without the field, which is then hidden below.
            this.InputField.GetComponentInChildren<Text>().text = fieldHolderText;

            this.button = this.GameObject.GetComponentInChildren<Button>();
            var buttonText = this.button.GetComponentInChildren<Text>();
            var buttonImage = this.button.GetComponentInChildren<Image>();

            // Both start hidden and each is turned on only by its own argument, so a form built
            // with neither shows just the label and the button.
            this.Dropdown.SetActive(false);
            this.InputField.SetActive(false);
            if (dropdownItems != null)
            {
                this.SetDropdownItems(dropdownItems);
                this.Dropdown.SetActive(true);
            }

            if (fieldHolderText != null)
            {
                this.InputField.SetActive(true);
            }

            buttonText.text = buttonName;
            buttonImage.color = buttonColor;

            this.onClickedAsync = onClickedAsync;
            this.button.onClick.AddListener(() => Chore.Execute(this.OnButtonClicked));
        }

        /// <summary>
        /// Replaces all options, then refreshes the caption so it shows the option at the
        /// dropdown's current value.
        /// </summary>
        private void SetDropdownItems(List<string> dropdownItems)
        {
            this.Dropdown.ClearOptions();
            this.Dropdown.AddOptions(dropdownItems);
            this.Dropdown.RefreshShownValue();
        }

        private IEnumerator OnButtonClicked()
        {
            SoundModule.PlayUISound(UISound.Click);
            this.button.interactable = false;

            if (this.onClickedAsync != null)
            {
                // Passes the visible caption text rather than an index; input-only forms still
                // read the hidden dropdown's caption, and their wrappers discard it.
                yield return this.onClickedAsync(this.Dropdown.captionText.text, this.InputField.text);
            }
            
            // The callback may destroy the form; a destroyed Button compares equal to null under
            // Unity's check, so the re-enable is skipped.
            if (this.button != null)
            {
                this.button.interactable = true;
            }
        }
    }
}
