/*
 * Shows the guild's level page: emblem, name, level, members, weekly support, notice and
 * experience, plus a scroll list with one row per guild level. The object starts hidden; a Show
 * message with the guild's detail data activates and fills it, and Hide deactivates it. The etc
 * button opens the etc popup, and its new mark follows GuildModule.Guild_State[1], refreshed on
 * Show and on each UpdateJoinRequestReddotUI message. Each Show also dispatches a Tapjoy placement
 * request named EnterGuildLevel.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildLevelUI : MVUIPartBehaviour
    {
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }

        public class Hide : MessageBase { }


        [SceneObject("./GuildInfo/Emblem")]
        private Image emblem;

        [SceneObject("./GuildInfo/GuildName")]
        private Text guildNameText;

        [SceneObject("./GuildInfo/Text_Lv")]
        private Text guildLevelText;

        [SceneObject("./LevelGauge")]
        private MVProgressBar guildExpBar;

        [SceneObject("./LevelGauge/Text_Gauge")]
        private Text guildExpText;

        [SceneObject("./GuildInfo/Text_Members")]
        private Text guildMemberCountText;

        [SceneObject("./GuildInfo/Text_WeeklySupport")]
        private Text guildWeeklySupportText;

        [SceneObject("./GuildInfo/Text_Notice")]
        private Text guildNoticeText;

        [SceneObject("./EtcButton")]
        private Button etcButton;

        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;


        public GuildLevelUI() : base() { }

        protected override void Awake()
        {
            base.Awake();

            //이벤트
            etcButton.onClick.AddListener(() =>
            {
                new GuildMessage.Call_GuildEtcPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, etcButton.gameObject);
            });

            //초기화
            scrollRect.Init();
            this.gameObject.SetActive(false);
        }

        [Handler]
        private void OnHnadler(Show msg)
        {
            gameObject.SetActive(true);

            var detailData = msg.DetailData;

            emblem.sprite = GuildEmblemDataTable.GetEmblem(detailData.OptionData.EmblemName);
            FontManager.CheckDefaultFont(guildNameText).text = detailData.BasicData.GuildName;
            FontManager.CheckDefaultFont(guildLevelText).text = string.Format("LV.{0}", detailData.GuildLevel);
            // Example: 18 members against a cap of 20 shows as "18/20".
            FontManager.CheckDefaultFont(guildMemberCountText).text = string.Format("{0}/{1}", detailData.MemberCount, detailData.MaxMember);
            FontManager.CheckDefaultFont(guildWeeklySupportText).text = detailData.WeeklySurpport.ToString();
            FontManager.CheckDefaultFont(guildNoticeText).text = detailData.OptionData.Notice;
            // The notice is checked after it is assigned, so a null or empty notice is replaced by
            // the localized empty-notice text.
            if (guildNoticeText.text.IsNullOrEmpty())
                FontManager.CheckDefaultFont(guildNoticeText).text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");

            // A MaxExp of zero or less would leave no usable ratio and would mean dividing by
            // zero, so the bar is then shown full at 100%.
            if (detailData.MaxExp > 0)
            {
                guildExpBar.Value = (float)detailData.GuildExp / (float)detailData.MaxExp;
                // Example: GuildExp 75 and MaxExp 200 give a bar value of 0.375 and the text
                // "37%", since the percentage is floored.
                FontManager.CheckDefaultFont(guildExpText).text = string.Format("{0}%", Mathf.FloorToInt((float)detailData.GuildExp / (float)detailData.MaxExp * 100));
            }
            else
            {
                guildExpBar.Value = 1.0f;
                FontManager.CheckDefaultFont(guildExpText).text = "100%";
            }

            //길드 레벨 정보
            var list = new List<IScrollItemData>();
            var levelDataDic = GuildDataRepository.GuildLevelDataDic;
            // Every level in the repository gets a row, flagged as current when its level equals
            // the guild's.
            foreach (var guildLevelData in levelDataDic.Values)
            {
                list.Add(new GuildLevelScrollData()
                {
                    GuildLevelData = guildLevelData,
                    IsMyGuild = guildLevelData.Level == detailData.GuildLevel
                });
            }
            // The rows end up in the reverse of the dictionary's enumeration order.
            list.Reverse();
            scrollRect.SetData(list);

            //기타 버튼
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[1] == true ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

            //Tapjoy
            new ToyModule.CreateTapjoyPlacement() { placementID = "EnterGuildLevel" }.Dispatch();
        }

        [Handler]
        private void OnHandler(Hide msg)
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes only the etc button's new mark, leaving the rest of the page untouched.
        /// </summary>
        [Handler]
        private void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
        {
            //기타 버튼
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[1] == true ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }
    }
}
