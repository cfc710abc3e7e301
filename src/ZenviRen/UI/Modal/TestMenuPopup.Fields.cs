using UnityEngine;

namespace ZenviRen.UI.Modal
{
    public partial class TestMenuPopup
    {
        /// <summary>
        /// The main menu's buttons; the submenu panel, and the list its items go into.
        /// </summary>
        [SerializeField] GameObject buttonGroup;
        [SerializeField] GameObject subMenu;
        [SerializeField] GameObject subMenuContents;
    }
}
