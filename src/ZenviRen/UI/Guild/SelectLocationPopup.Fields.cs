using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class SelectLocationPopup
{
    /// <summary>
    /// The first location's button, copied for the others.
    /// </summary>
    [SerializeField] GameObject buttonSample;
}
}
