/*
 * Holds this debug panel's controls: HP inputs for both sides and three toggles.
 */
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeIngamePlayerState
    {
        InputField inputField_OpponentHp;
        InputField inputField_MyHp;
        Toggle toggleIgnoreDamageOpponent;
        Toggle toggleIgnoreDamageMy;
        Toggle toggleIgnoreConsumeResourceMy;
    }
}
