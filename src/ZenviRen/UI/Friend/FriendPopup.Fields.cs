using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Friend
{
public partial class FriendPopup
{
    /// <summary>
    /// What an empty tab shows, the random duel offer under the friend list, and the friend
    /// count's text.
    /// </summary>
    [SerializeField] GameObject noFriends;
    [SerializeField] GameObject noReceive;
    [SerializeField] GameObject noSend;
    [SerializeField] GameObject randomPVP;
    [SerializeField] TextTranslator countText;
}
}
