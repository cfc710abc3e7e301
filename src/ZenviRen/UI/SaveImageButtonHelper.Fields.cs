/*
 * Holds the button used by the save-image helper.
 */
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class SaveImageButtonHelper
    {
        Button button;
    }
}
