/*
 * One supporter row: user name, level, leader card and number of cards supported.
 */
namespace ZenviRen.UI.Guild
{
    public class SupportedUserScrollData : IScrollItemData
    {
        public string UserName;

        public int UserLevel;

        public string LeaderCardName;

        public int SupportedCardCount;
    }
}
