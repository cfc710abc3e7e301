using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace ZenviRen
{
    /// <summary>
    /// The user's mails (ServerDataModule's mail table). The mail box takes the mails still to be
    /// delivered; the rewards the server gives at once come as delivered mails, and the screens
    /// that showed them pop them (read their rewards and remove them) by template and args.
    /// </summary>
    public class MailModule : Module
    {
        const string STAGE_TYPE_EVENT = "event";
        const string STAGE_TYPE_INFINITY = "infinity";

        [Injection]
        private ServerDataModule serverData;
        [Injection]
        private RPCModule rpc;

        public static MailModule GetInstance()
        {
            return GameSystem.FindModule<MailModule>();
        }

        public IEnumerable<MailRow> GetMails()
        {
            return serverData.User.Mail.ReadAll().OrderBy(x => x.RowId);
        }

        public MailRow GetMail(long mailId)
        {
            return serverData.User.Mail.ReadByKey(mailId);
        }

        public void Sync(Action callback)
        {
            rpc.Mail.SyncAsync(result => callback(), OnError);
        }

        public void Deliver(MailUIData mail, Action callback)
        {
            rpc.Mail.DeliverParcelAsync(mail.ID, result => callback(), OnError);
        }

        public void DeliverMany(List<MailUIData> mails, Action callback)
        {
            rpc.Mail.DeliverParcelManyAsync(mails.Select(x => x.ID).ToList(), result => callback(), OnError);
        }

        /// <summary>
        /// Nothing is asked of the server for no mail; the callback may be null.
        /// </summary>
        public void Remove(List<long> mailIds, Action callback)
        {
            if (mailIds.Count == 0)
            {
                if (callback != null)
                    callback();
                return;
            }

            rpc.Mail.RemoveAsync(mailIds, result =>
            {
                if (callback != null)
                    callback();
            }, OnError);
        }

        public void CleanUpMailList(Action callback)
        {
            Remove(GetMails().Select(x => x.RowId).ToList(), callback);
        }

        public void CleanUpInfinityRewards()
        {
            Pop(FindStageMails(STAGE_TYPE_INFINITY, null));
        }

        public List<MailRewardData> PopRewards(string template)
        {
            return Flatten(Pop(FindDelivered(x => x.template == template)));
        }

        public List<MailRewardData> PopItemPurchased(string itemName)
        {
            return Flatten(Pop(FindDelivered(x => x.template == MailTemplate.SHOP_ITEM_PURCHASED && Arg(x, 0) == itemName)));
        }

        /// <summary>
        /// The template's mails made since the time given (the duel that earned them).
        /// </summary>
        public List<MailRewardData> PopPromoteRewards(string template, Timestamp since)
        {
            return Flatten(Pop(FindDelivered(x => x.template == template && x.createdAt >= since)));
        }

        /// <summary>
        /// The stage's rewards, one entry per mail (a wave of the stage, in the order given).
        /// </summary>
        public List<IEnumerable<MailRewardData>> PeekStageRewards(int stageId)
        {
            return FindStageMails(null, stageId).Select(Parse).ToList();
        }

        public List<IEnumerable<MailRewardData>> PopStageRewards(int stageId)
        {
            return Pop(FindStageMails(null, stageId));
        }

        public List<IEnumerable<MailRewardData>> PopEventStageRewards(int stageId)
        {
            return Pop(FindStageMails(STAGE_TYPE_EVENT, stageId));
        }

        public List<IEnumerable<MailRewardData>> PopDuelRewards(string opponentName)
        {
            return Pop(FindDelivered(x => x.template.EndsWith("_WIN_REWARD") || x.template.EndsWith("_LOSE_REWARD"))
                .Where(x => !IsStageMail(x) && Arg(x, 0) == opponentName).ToList());
        }

        /// <summary>
        /// Stage reward mails of the stage type (any but event stages when null), of the stage (any
        /// when null).
        /// </summary>
        private List<MailRow> FindStageMails(string stageType, int? stageId)
        {
            return FindDelivered(x => IsStageMail(x)
                && (stageType == null ? Arg(x, 0) != STAGE_TYPE_EVENT : Arg(x, 0) == stageType)
                && (stageId == null || Arg(x, 1) == stageId.Value.ToString()));
        }

        private static bool IsStageMail(MailRow mail)
        {
            return mail.template == MailTemplate.STAGE_WIN_REWARD || mail.template == MailTemplate.STAGE_LOSE_REWARD;
        }

        private List<MailRow> FindDelivered(Func<MailRow, bool> match)
        {
            if (serverData.User == null)
                return new List<MailRow>();
            return GetMails().Where(x => x.parcelOutput != null && match(x)).ToList();
        }

        private static string Arg(MailRow mail, int index)
        {
            return mail.args != null && index < mail.args.Count ? mail.args[index] : null;
        }

        private static IEnumerable<MailRewardData> Parse(MailRow mail)
        {
            return MailParser.Parse(mail.parcelOutput.Data).ToList();
        }

        private static List<MailRewardData> Flatten(List<IEnumerable<MailRewardData>> rewards)
        {
            return rewards.SelectMany(x => x).ToList();
        }

        /// <summary>
        /// The mails' rewards; the mails leave the user's data at once, and the server's copy
        /// after.
        /// </summary>
        private List<IEnumerable<MailRewardData>> Pop(List<MailRow> mails)
        {
            var rewards = mails.Select(Parse).ToList();
            foreach (var mail in mails)
            {
                serverData.User.Mail.Write(mail.RowId.ToString(), null);
            }
            Remove(mails.Select(x => x.RowId).ToList(), null);
            return rewards;
        }

        /// <summary>
        /// The mail box's red dot: on while a mail waits in it.
        /// </summary>
        [Handler]
        private void OnHandle(ReddotMessage.MailBoxReddotCall msg)
        {
            Sync(() =>
            {
                new ReddotMessage.UpdateIndicatorMessage
                {
                    Type = Data.IndicatorData.Mail,
                    IsIndicate = GetMails().Any(x => x.parcelOutput == null && Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC) < x.expireTime),
                }.Dispatch();
            });
        }

        private void OnError(LogicError error)
        {
            Trace.Error("Mail is Failed:" + error.msg);
        }
    }
}
