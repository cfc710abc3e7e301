/*
 * Maps pointer events, the Selectable's interactable flag and the Toggle's isOn onto named states
 * of an IStateSelector found on the same GameObject. Awake looks up these components once and
 * applies the current interactable and toggle states. Update then polls both every frame and sets
 * a state again only when a cached value differs from the live one. The pointer handlers switch
 * among the Normal, Highlighted and Pressed states, and isPressed records whether the pointer is
 * held down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.StateSelector
{
    [DisallowMultipleComponent]
    public class StateSelectorButtonAssistant : UIBehaviour,
        IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Each string is passed as-is to stateSelector.Set; with StateSelector_V3, a name that
        /// matches no state returns false and leaves the current state unchanged.
        /// </summary>
        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        private string Normal;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        private string Highlighted;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        private string Pressed;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        private string Enabled;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        private string Disabled;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        [ShowIf("IsShowToggle")]
        private string ToggleOn;

        [SerializeField]
        [ValueDropdown("StateDropdownList")]
        [ShowIf("IsShowToggle")]
        private string ToggleOff;

        private IStateSelector stateSelector;
        private Selectable button;
        private Toggle toggle;

        /// <summary>
        /// These are copies of the last applied values, and Update compares them with the live
        /// components so a state is set only on a change.
        /// </summary>
        private bool interactable;
        private bool isPressed;
        private bool isOn;

        protected override void Awake()
        {
            base.Awake();

            InitComponent();
        }

        private void Update()
        {
            if (button && interactable != button.interactable)
            {
                UpdateInteractable();
            }

            if (toggle && toggle.isOn != isOn)
            {
                UpdateToggle();
            }
        }

        private void InitComponent()
        {
            stateSelector = GetComponent<IStateSelector>();
            button = GetComponent<Selectable>();
            toggle = GetComponent<Toggle>();

            // Toggle is handled after interactable, so when both components exist the toggle state
            // is the one set last at startup.
            UpdateInteractable();
            UpdateToggle();
        }

        private void UpdateInteractable()
        {
            if (button == null)
                return;

            interactable = button.interactable;

            if (interactable)
            {
                // Enabled is tried first, and if the selector reports no such state, Normal is set
                // instead.
                var enabled = stateSelector.Set(Enabled);
                if (enabled == false)
                    stateSelector.Set(Normal);
            }
            else
            {
                stateSelector.Set(Disabled);
            }
        }

        private void UpdateToggle()
        {
            if (toggle == null)
                return;

            isOn = toggle.isOn;
            if (isOn)
                stateSelector.Set(ToggleOn);
            else
                stateSelector.Set(ToggleOff);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Each pointer handler returns early when there is no Selectable or it is not
            // interactable, so a disabled button keeps its Disabled state.
            if (button == null)
                return;

            if (!button.IsInteractable())
                return;

            // When the pointer comes back in while the button is still held, Pressed is restored
            // instead of Highlighted.
            if (isPressed)
                stateSelector.Set(Pressed);
            else
                stateSelector.Set(Highlighted);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (button == null)
                return;

            if (!button.IsInteractable())
                return;

            stateSelector.Set(Normal);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (button == null)
                return;

            if (!button.IsInteractable())
                return;

            isPressed = false;
            stateSelector.Set(Normal);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (button == null)
                return;

            if (!button.IsInteractable())
                return;

            isPressed = true;
            stateSelector.Set(Pressed);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (button == null)
                return;

            if (!button.IsInteractable())
                return;

            isPressed = false;
            stateSelector.Set(Normal);
        }
    }
}
