using UnityEngine;

namespace ZenviRen.UI.Modal
{
public partial class OptionPopup
{
    /// <summary>
    /// The option groups that are shown or hidden by where the popup opens (duel or menus) and by
    /// what the build offers.
    /// </summary>
    [SerializeField] GameObject layoutGroup;
    [SerializeField] GameObject tabGroup;
    [SerializeField] GameObject battleGroup;
    [SerializeField] GameObject languageGroup;
    [SerializeField] GameObject helpGroup;
    [SerializeField] GameObject devTab;
}
}
