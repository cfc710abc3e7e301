using System.Collections.Generic;
using System.Linq;
using SilvervineServerEngine;
using ZenviRen.Protocol;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI
{
    /// <summary>
    /// One mail as the mail box shows it: its texts come from its template ("Text/Mail/Title/" and
    /// "Text/Mail/Description/" + template, the description formatted with the mail's args), its
    /// rewards from what it carries.
    /// </summary>
    public class MailUIData
    {
        public long ID;
        public string Title;
        public string Description;
        public Timestamp ExpireTime;
        public List<MailRewardData> RewardData;

        /// <summary>
        /// Still to be taken: not delivered yet and not expired.
        /// </summary>
        public bool IsInMailBox;

        /// <summary>
        /// Carries a random box, which is opened one mail at a time.
        /// </summary>
        public bool IsRandomBox;

        public string FirstProductType { get { return RewardData[0].ProductType; } }
        public string FirstProductName { get { return RewardData[0].ProductName; } }
        public int FirstProductCount { get { return RewardData[0].Count; } }

        public MailUIData(MailRow mail, List<string[]> inputData)
        {
            ID = mail.RowId;
            Title = LocalizationDataRepository.TranslateText("Text/Mail/Title/" + mail.template) ?? mail.template;
            var description = LocalizationDataRepository.TranslateText("Text/Mail/Description/" + mail.template);
            Description = description == null ? string.Empty : string.Format(description, (mail.args ?? new List<string>()).ToArray<object>());
            ExpireTime = mail.expireTime;
            RewardData = MailParser.Parse(inputData).ToList();
            IsInMailBox = mail.parcelOutput == null && Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC) < mail.expireTime;
            IsRandomBox = RewardData.Any(x => x.ProductType == "RandomBox");
        }
    }
}
