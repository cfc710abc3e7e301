/*
 * Fields pairing a StatusSelector with a Selectable or Toggle, whose interactable, on and pressed
 * flags go with the status names below.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    internal partial class StatusSelectorButtonAssistant
    {
        // The status names the selector is set to.
        const string Normal = "Normal";
        const string Highlighted = "Highlighted";
        const string Pressed = "Pressed";
        const string Enabled = "Enabled";
        const string Disabled = "Disabled";
        const string ToggleOn = "ToggleOn";
        const string ToggleOff = "ToggleOff";

        /// <summary>
        /// Set in the inspector, as a serialized field.
        /// </summary>
        [SerializeField] StatusSelector statusSelector;

        Selectable button;
        Toggle toggle;
        bool interactable;
        bool isOn;
        bool isPressed;
    }
}
