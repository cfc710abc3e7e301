/*
 * Mirrors a Selectable's and a Toggle's state onto a StatusSelector. Update polls the button's
 * interactable flag and the toggle's isOn and, only when they change, applies Enabled or Normal,
 * Disabled, ToggleOn or ToggleOff. Pointer callbacks switch an interactable button between
 * Highlighted, Pressed and Normal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenviRen.UI;

/// <summary>
/// 기존의 UGUIAssistant 에 StatusSelector 연결안되서 다시 만든 Assistant
/// </summary>
namespace ZenviRen.UI
{
    internal partial class StatusSelectorButtonAssistant : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it fills
        /// statusSelector from the same object when one is there.
        /// </summary>
        void Reset()
        {
            if (GetComponent<StatusSelector>() != null)
            {
                statusSelector = GetComponent<StatusSelector>();
            }
        }

        void Awake()
        {
            button = GetComponent<Selectable>();
            // When a Toggle is the only Selectable on the object, both fields refer to that same
            // component.
            toggle = GetComponent<Toggle>();
        }

        void Start()
        {
            if (button == null) return;

            UpdateInteractable();
        }

        void Update()
        {
            // The cached flags are compared each frame so the selector is only set when a state
            // actually changes.
            if (button && interactable != button.interactable) UpdateInteractable();

            if (toggle && toggle.isOn != isOn) UpdateToggle();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (button == null) return;
            if (!button.IsInteractable()) return;

            // isPressed keeps the Pressed look when the pointer re-enters while still held.
            if (isPressed)
                statusSelector.Set(Pressed);
            else
                statusSelector.Set(Highlighted);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (button == null) return;
            if (!button.IsInteractable()) return;

            statusSelector.Set(Normal);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (button == null) return;
            if (!button.IsInteractable()) return;

            isPressed = false;
            statusSelector.Set(Normal);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (button == null) return;
            if (!button.IsInteractable()) return;

            isPressed = true;
            statusSelector.Set(Pressed);
        }

        private void UpdateInteractable()
        {
            interactable = button.interactable;

            if (interactable)
            {
                bool ret = statusSelector.Set(Enabled);
                // If Set reports failure for Enabled, Normal is applied instead.
                if (ret == false)
                {
                    statusSelector.Set(Normal);
                }
            }
            else
            {
                statusSelector.Set(Disabled);
            }
        }
        private void UpdateToggle()
        {
            isOn = toggle.isOn;

            if (isOn)
            {
                statusSelector.Set(ToggleOn);
            }
            else
            {
                statusSelector.Set(ToggleOff);
            }
        }
    }
}
