/*
 * Keeps the loading icon object used by the waiting indicator module.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class WaitingIndicatorModule
    {
        GameObject loadingIcon;
    }
}
