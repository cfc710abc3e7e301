/*
 * Defines the mailbox messages: a query for the current list, a list-update notification, and
 * requests to claim one mail or every non-random-box mail.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using Melvezo;

    public class MailBoxUIMessage
    {
        public class GetMailDataList : QueryBase
        {
            public List<MailUIData> MailDataList;
        }

        public class UpdateMailDataList : MessageBase
        {
            public List<MailUIData> MailDataList;
        }

        
        public class RequestMailReward : MessageBase
        {
            public MailUIData MailUIData;
        }

        public class RequestMailRewardAll : MessageBase
        {
        }
    }
}
