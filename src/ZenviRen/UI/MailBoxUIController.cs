/*
 * Serves mailbox data to the UI and carries out reward claims through MailModule. UpdateMailList
 * rebuilds one cached list from the module's mails. Both the query answer and the update
 * notification hand out that same list instance. A claim delivers the mails, collects their parsed
 * outputs for the reward modal and removes them. It then rebuilds the list, notifies the popup and
 * may clear the mail red dot.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using System.Linq;
    using ZenviRen.Data;

    public class MailBoxUIController : Melvezo.Module
    {
        private MailModule mailModule;
        /// <summary>
        /// Cleared and refilled in place, so every holder of this reference sees later rebuilds.
        /// </summary>
        private List<MailUIData> mailDataList = new List<MailUIData>();

        public override void OnRegistered()
        {
            mailModule = Melvezo.GameSystem.FindModule<MailModule>();
        }

        [Melvezo.Handler]
        private bool OnQuery(MailBoxUIMessage.GetMailDataList msg)
        {
            UpdateMailList();
            msg.MailDataList = this.mailDataList;
            // Returning true marks the query answered, which the popup checks before using
            // MailDataList.
            return true;
        }

        [Melvezo.Handler]
        private void OnHandle(MailBoxUIMessage.RequestMailReward msg)
        {
            var mailId = new List<long> { msg.MailUIData.ID };
            // Rewards are collected inside the delivery callback and before Remove, so the modal
            // lists the outputs of just the mails delivered here.
            this.mailModule.Deliver(msg.MailUIData, () =>
            {
                var call = new ZenviRen.UI.Modal.ModalModule.OpenMailRewardCall();
                call.RewardDataList = this.AfterDeliver(mailId);
                call.Dispatch();

                this.mailModule.Remove(mailId, () =>
                {
                    // 변경된 메일 리스트로 UI 데이터 업데이트
                    this.UpdateMailList();

                    var notification = new MailBoxUIMessage.UpdateMailDataList();
                    notification.MailDataList = this.mailDataList;
                    notification.Dispatch();

                    // The red dot is cleared only when no mail is left after the refresh.
                    if (this.mailDataList.Any() == false)
                    {
                        var reddotMsg = new ReddotMessage.UpdateIndicatorMessage();
                        reddotMsg.Type = ZenviRen.Data.IndicatorData.Mail;
                        reddotMsg.IsIndicate = false;
                        reddotMsg.Dispatch();
                    }
                });
            });
        }
        
        [Melvezo.Handler]
        private void OnHandle(MailBoxUIMessage.RequestMailRewardAll msg)
        {
            // Uses the cached list from the last refresh and skips random-box mails, the same rule
            // the popup uses to enable get-all.
            var mails = this.mailDataList.Where(x => x.IsRandomBox == false).ToList();
            var mailIds = mails.Select(x => x.ID).ToList();

            this.mailModule.DeliverMany(mails, () =>
            {
                var call = new ZenviRen.UI.Modal.ModalModule.OpenMailRewardCall();
                call.RewardDataList = this.AfterDeliver(mailIds);
                call.Dispatch();

                this.mailModule.Remove(mailIds, () =>
                {
                    // 변경된 메일 리스트로 UI 데이터 업데이트
                    this.UpdateMailList();

                    var notification = new MailBoxUIMessage.UpdateMailDataList();
                    notification.MailDataList = this.mailDataList;
                    notification.Dispatch();

                    // Unlike the single claim, this clears the red dot whatever remains in the
                    // list.
                    var reddotMsg = new ReddotMessage.UpdateIndicatorMessage();
                    reddotMsg.Type = ZenviRen.Data.IndicatorData.Mail;
                    reddotMsg.IsIndicate = false;
                    reddotMsg.Dispatch();
                });
            });
        }

        private void UpdateMailList()
        {
            // Example: three mails with one no longer IsInMailBox leave two entries here and send
            // one ID to Remove. Remove is called even when the ID list is empty.
            this.mailDataList.Clear();
            var mailList = this.mailModule.GetMails();
            var removeMailIdList = new List<long>();

            foreach (var mail in mailList)
            {
                var inputData = new List<string[]>();

                // A mail without parcelInput gets an empty input list, not null.
                if (mail.parcelInput != null)
                {
                    inputData.AddRange(mail.parcelInput.Data);
                }

                var uiData = new MailUIData(mail, inputData);

                if (uiData.IsInMailBox)
                {
                    this.mailDataList.Add(uiData);
                }
                else
                {
                    removeMailIdList.Add(mail.RowId);
                }
            }

            this.mailModule.Remove(removeMailIdList, null);
        }

        private List<MailRewardData> AfterDeliver(List<long> mailIds)
        {
            var result = new List<MailRewardData>();

            // Mails without parcelOutput add nothing; outputs of several mails are concatenated in
            // ID order.
            foreach (var mailId in mailIds)
            {
                var mail = this.mailModule.GetMail(mailId);

                if (mail.parcelOutput != null)
                {
                    result.AddRange(MailParser.Parse(mail.parcelOutput.Data));
                }
            }

            return result;
        }
    }
}
