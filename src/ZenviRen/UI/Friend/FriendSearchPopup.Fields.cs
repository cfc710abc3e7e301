using UnityEngine;

namespace ZenviRen.UI.Friend
{
public partial class FriendSearchPopup
{
    /// <summary>
    /// Shown when a search found no player.
    /// </summary>
    [SerializeField] GameObject emtpySearch;
}
}
