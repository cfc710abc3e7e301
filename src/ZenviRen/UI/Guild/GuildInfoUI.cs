/*
 * Main guild panel. On Show it fills the header (emblem, name, level, member count, weekly support
 * and notice), the experience bar and the member list. It also sets the red dot on the etc button
 * from GuildModule's NeedApprove state and dispatches a Tapjoy placement request. Hide deactivates
 * the panel. UpdateJoinRequestReddotUI refreshes only the red dot, using the same test as Show.
 * The etc button dispatches Call_GuildEtcPopup.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using ZenviRen.ReddotIndicator;
using ZenviRen.Data;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    public class GuildInfoUI : MVUIPartBehaviour
    {
        [SceneObject("./GuildInfo/Emblem")]
        Image emblem;
        [SceneObject("./GuildInfo/GuildName")]
        Text guildNameText;
        [SceneObject("./GuildInfo/Text_Lv")]
        Text guildLevelText;
        [SceneObject("./LevelGauge")]
        MVProgressBar guildExpBar;
        [SceneObject("./LevelGauge/Text_Gauge")]
        Text guildExpText;
        [SceneObject("./GuildInfo/Text_Members")]
        Text guildMemberCountText;
        [SceneObject("./GuildInfo/Text_WeeklySupport")]
        Text guildWeeklySupportText;
        [SceneObject("./GuildInfo/Text_Notice")]
        Text guildNoticeText;
        [SceneObject("./EtcButton")]
        Button etcButton;
        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        protected override void Awake()
		{
			base.Awake();

            etcButton.onClick.AddListener(() =>
            {
                new GuildMessage.Call_GuildEtcPopup().Dispatch();
                Sound.SoundModule.PlayUISound(Sound.UISound.Click, etcButton.gameObject);
            });

			// The scroll list is initialized once here, and each Show only replaces its data.
			scrollRect.Init();

			gameObject.SetActive(false);
		}

		[Handler]
		private void OnHnadler(Show msg)
		{
			gameObject.SetActive(true);

			var data = msg.DetailData;
			emblem.sprite = GuildEmblemDataTable.GetEmblem(data.OptionData.EmblemName);
			guildNameText.CheckDefaultFont().text = data.BasicData.GuildName;
			guildLevelText.CheckDefaultFont().text = string.Format("LV.{0}", data.GuildLevel);
			guildMemberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", data.MemberCount, data.MaxMember);
			guildWeeklySupportText.CheckDefaultFont().text = data.WeeklySurpport.ToString();
			guildNoticeText.CheckDefaultFont().text = data.OptionData.Notice;

			// The check reads the text that was just assigned, so a null or empty notice is
			// replaced with a localized placeholder.
			if(guildNoticeText.text.IsNullOrEmpty())
			{
				guildNoticeText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");
			}

			// The division runs only when MaxExp is positive. For example, 450 of 1000 gives a bar
			// of 0.45 and the text "45%"; the floor makes 999 of 1000 show "99%". A MaxExp of 0 or
			// less shows a full bar at "100%".
			if(data.MaxExp > 0)
			{
				guildExpBar.Value = (float)data.GuildExp / data.MaxExp;
				guildExpText.CheckDefaultFont().text = string.Format("{0}%", Mathf.FloorToInt(((float)data.GuildExp / data.MaxExp) * 100));
			}
			else
			{
				guildExpBar.Value = 1;
				guildExpText.CheckDefaultFont().text = "100%";
			}

			var scrollDatas = new List<IScrollItemData>();
			foreach (var memberData in msg.DetailData.MemberList)
			{
				scrollDatas.Add(memberData);
			}

			// Pads the list with empty member entries up to the scroll's MinItemCount; for
			// example, 3 members and a minimum of 10 add 7 blank rows. A longer list is not cut.
			while(scrollDatas.Count < scrollRect.MinItemCount)
			{
				scrollDatas.Add(new GuildMemberScrollData());
			}

			scrollRect.SetData(scrollDatas);

			// The mark is off only when the NeedApprove flag is false; otherwise it is on.
			etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[(int)GuildModule.State.NeedApprove] == false ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON);
			{
				// A placement request is dispatched every time Show is handled, not just the first
				// time.
				var placementCall = new Melvezo.ToyModule.CreateTapjoyPlacement();
				placementCall.placementID = "EnterGuildinfo";
				placementCall.Dispatch();
			}
		}

		[Handler]
		private void OnHandler(Hide msg)
		{
			gameObject.SetActive(false);
		}

		[Handler]
		private void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
		{
			etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[(int)GuildModule.State.NeedApprove] == false ? ReddotIndicatorModule.NEW_MARK_OFF : ReddotIndicatorModule.NEW_MARK_ON);
		}

        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }

        public class Hide : MessageBase
        {
        }
    }
}
