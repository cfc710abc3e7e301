/*
 * Inbox message kinds numbered Duel = 0 to LabArena = 8; Count is 9, their number.
 */
namespace ZenviRen.Protocol 
{
      /// <summary>
      /// インボックスメッセージの種類.
      /// </summary>
    public enum InboxType 
    {
        Duel,  
        FriendPVP,
        PVPMatch, 
        RankingPVPMatch, 
        FriendRequest, 
        Chat,
        Guild, 
        LiveNotice, 
        LabArena,

        Count,
    }
}
