using UnityEngine;
using UnityEngine.UI;

public partial class RibbonMessageTest
{
    // The test panel: ribbon type, message text, and the show and skip buttons.
    [SerializeField] private Dropdown dropDown;
    [SerializeField] private InputField inputField;
    [SerializeField] private Button showButton;
    [SerializeField] private Button SkipButton;
}
