/*
 * Holds the button used by the share helper.
 */
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class ShareButtonHelper
    {
        private Button button;
    }
}
