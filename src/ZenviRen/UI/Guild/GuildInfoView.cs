/*
 * Fills a guild summary from GuildDetailData, and GuildInfoPopup calls it on each Show. It uses
 * the same emblem lookup and "LV.{0}" and "{0}/{1}" formats as GuildInfoUI's header. In place of
 * the notice and the experience bar, it shows the guild's location and how it can be joined.
 */
using Melvezo;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildInfoView : MVUIPartBehaviour
    {
        [SceneObject("./Emblem")]
        Image emblem;
        [SceneObject("./GuildName")]
        Text guildNameText;
        [SceneObject("./Text_LV")]
        Text guildLevelText;
        [SceneObject("./Text_Members")]
        Text memberCountText;
        [SceneObject("./Text_WeeklySupport")]
        Text weeklySupportText;
        [SceneObject("./Text_Location")]
        Text locationText;
        [SceneObject("./Text_OpenType")]
        Text openTypeText;

        public void SetData(GuildDetailData data)
        {
            // The emblem sprite is looked up by the name held in the option data.
            emblem.sprite = Data.GuildEmblemDataTable.GetEmblem(data.OptionData.EmblemName);
            guildNameText.CheckDefaultFont().text = data.BasicData.GuildName;
            guildLevelText.CheckDefaultFont().text = string.Format("LV.{0}", data.GuildLevel);
            memberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", data.MemberCount, data.MaxMember);
            weeklySupportText.CheckDefaultFont().text = data.WeeklySurpport.ToString();
            locationText.CheckDefaultFont().text = data.OptionData.Location;
            // Each known open type sets a translation key on the text; any other value leaves the
            // text as it was.
            switch (data.OptionData.OpenType)
            {
                case OpenType.Public:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/Public");
                    break;

                case OpenType.Private:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/Private");
                    break;

                case OpenType.InviteOnly:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/InviteOnly");
                    break;

                default:
                    break;
            }
        }
    }
}
