/*
 * Carries one mail's UI data as a scroll-list row.
 */
namespace ZenviRen.UI
{
    public class MailBoxScrollData : IScrollItemData
    {
        public MailUIData MailUIData;
    }
}
