/*
 * Holds this debug panel's dropdowns for player and phase, and inputs for turn, step and both HPs.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeIngameState
    {
        Dropdown dropdown_PlayerNo;
        Dropdown dropdown_Phase;
        InputField inputField_Turn;
        InputField inputField_Step;
        InputField inputField_OpponentHp;
        InputField inputField_MyHp;
    }
}
