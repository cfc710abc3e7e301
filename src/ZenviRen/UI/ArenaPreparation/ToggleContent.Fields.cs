using UnityEngine;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ToggleContent
    {
        /// <summary>
        /// The content of each toggle, in the toggles' sibling order.
        /// </summary>
        [SerializeField]
        private GameObject[] contents;
    }
}
