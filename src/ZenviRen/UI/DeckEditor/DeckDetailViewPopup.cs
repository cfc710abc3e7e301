using UnityEngine;

namespace ZenviRen.UI.DeckEditor
{
    /// <summary>
    /// The deck's leader and cards in full, opened from the deck editor and the deck lists; in the
    /// deck editor a valid deck can be shared as a picture of the popup.
    /// </summary>
    public partial class DeckDetailViewPopup
    {
        /// <summary>
        /// Added to the share button when the popup is opened in the deck editor.
        /// </summary>
        ShareButtonHelper shareButtonHelper;

        /// <summary>
        /// Shown only while the shared picture is drawn; a prefab may have none.
        /// </summary>
        [SerializeField]
        GameObject captureGroup;
    }
}
