/*
 * Shows a summary of today's arena challenge penalty: the tier icon, today's win count, the change
 * to the player's leader HP, the opponent's starting resource and stat bonus, the win-streak bonus
 * and the local time of the next daily reset. The popup starts hidden. A Show message fills in
 * every field from the values it carries and then opens it. Both the background and the OK button
 * close it again and play the cancel sound.
 */
using System;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using SilvervineServerEngine;

namespace ZenviRen.UI.ArenaPreparation
{
    public partial class ChallengePenaltyPopup : BasePopup
    {
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./TierIcon_LargeNew_V3")]
        StateSelector_V3 tierIconSelector;

        [SceneObject("./Text_PlayerLeaderHp")]
        Text playerLeaderHPText;

        [SceneObject("./Text_OpponentDefaultResource")]
        Text opponentDefaultResourceText;

        [SceneObject("./Text_OpponentCharacterStat")]
        Text opponentCharacterStatText;

        [SceneObject("./Text_WinningPoint")]
        Text winningPointText;

        [SceneObject("./Button_OK")]
        Button confirmButton;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });

            // The popup is hidden right after its listeners are wired, so it stays invisible until
            // a Show message opens it.
            gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Show msg)
        {
            AdvancedArenaTierData tierData = AdvancedArenaDataRepository.GetTierData(msg.Tier);
            tierIconSelector.Set(tierData.Icon);

            winText.SetStringFormatArgs(msg.TodayWin);
            winText.ApplyTranslate();

            // PlayerLeaderHPPer is a percentage of normal HP, so 100 is subtracted to get the
            // change. For example, 90 becomes -10 and is shown in orange as "-10%", and 120
            // becomes 20 and is shown in blue as "+20%".
            float leaderHp = msg.PlayerLeaderHPPer - 100;
            float characterStat = msg.OpponentAddCharacterStatPer;
            int defaultResource;
            // The base starting resource comes from the common constants table and falls back to 1
            // when the key is absent. The opponent's bonus is then added, so with the fallback a
            // bonus of 2 displays as 3.
            if (CommonConstants.TryGetValue("InitialResourceDefault", out defaultResource) == false)
            {
                defaultResource = 1;
            }
            defaultResource += msg.OpponentAddDefaultResource;

            FontManager.CheckDefaultFont(playerLeaderHPText).text = leaderHp > 0 ? $"<color=#0097ed>+{leaderHp}%</color>" : $"<color=#ff5a19>-{-leaderHp}%</color>";
            FontManager.CheckDefaultFont(opponentDefaultResourceText).text = defaultResource.ToString();
            FontManager.CheckDefaultFont(opponentCharacterStatText).text = characterStat >= 0 ? $"<color=#0097ed>+{characterStat}%</color>" : $"<color=#ff5a19>-{-characterStat}%</color>";
            // Only positive values get an explicit "+", because negative numbers already print
            // their own minus sign.
            FontManager.CheckDefaultFont(winningPointText).text = $"{(msg.WinningBonusPoint > 0? "+" : string.Empty)}{msg.WinningBonusPoint}";

            // This finds the next 01:00 UTC. At 14:37 UTC, 25 - 14 = 11 hours later is 01:37 the
            // next day, and subtracting the 37 minutes gives 01:00. Seconds are left as they were.
            const int resetHour = 25;
            int remainHour = resetHour - DateTime.UtcNow.Hour;
            DateTime reset = DateTime.UtcNow + TimeSpan.FromHours(remainHour);
            reset -= TimeSpan.FromMinutes(DateTime.UtcNow.Minute);
            DateTime resetDate = TimeZone.CurrentTimeZone.ToLocalTime(reset);
            int hour = resetDate.Hour;
            int minute = resetDate.Minute;
            var ampm = "AM";
            // Hours above 12 are reduced by 12 and labelled PM, so a local reset at 19:00 reads
            // "PM 07:00". All other hours keep their value and the AM label.
            if (hour > 12)
            {
                hour -= 12;
                ampm = "PM";
            }
            resetTimeText.SetStringFormatArgs($"{ampm} {hour:00}:{minute:00}");
            Open();
        }

        public class Show : MessageBase
        {
            public string Tier;
            public int TodayWin;
            public float PlayerLeaderHPPer;
            public int OpponentAddDefaultResource;
            public float OpponentAddCharacterStatPer;
            public int WinningBonusPoint;
            public Timestamp PenaltyResetTime;
        }
    }
}
