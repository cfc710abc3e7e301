using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.UI.HomeMenu;
using ZenviRen.UI.SpecialMission;

namespace Program.Tests.Modes
{
    /// <summary>
    /// The home map's buttons enter the special missions and the event
    /// portal (its daily events, or the events announced), whose screens, in their scenes as loaded
    /// with no layout, show the tables' chapters and events.
    /// </summary>
    public class ModesScreenTests : TestHost
    {
        static IScrollItemData[] Shown(string part)
        {
            return GameObject.Find(part + "/ScrollRect").GetComponent<MVScrollRect>().GetData().ToArray();
        }

        void Enter(Func<HomeMenuMap, UnityEngine.UI.Button> button, MVStateModule.State state)
        {
            SwitchAndWait(() => button(GameObject.Find("HomeMenuMap").GetComponent<HomeMenuMap>()).onClick.Invoke(), state);
        }

        /// <summary>
        /// The special mission button shows the mission table's chapter with its missions; the
        /// back button returns to the main menu, whose portal button shows the daily events, and an
        /// event's card its stages from the event table.
        /// </summary>
        [Fact]
        public void TheMapsButtonsShowTheMissionsAndTheEvents()
        {
            CloseAttendancePopup();
            Enter(map => map.Button_SpecialMission, MVStateModule.State.SpecialMission);
            var chapter = (ChapterScrollData)Assert.Single(Shown("SpecialMissionCanvas/SpecialMissionUI"));
            Assert.Equal(new[] { 200001, 200002, 200003 }, chapter.ChapterDataList[(int)StageDifficulty.Normal].Missions.Select(x => x.ID));
            SwitchAndWait(() => new UIHistoryModule.PopHistory().Dispatch(), MVStateModule.State.MainMenu);

            Enter(map => map.Button_Portal, MVStateModule.State.EventMode);
            var events = Shown("Root/EventModeCanvas/NotchSupport/EventModeUI").Cast<EventModeScrollData>();
            Assert.Equal(new[] { "DailyGold" }, events.Select(x => x.StageGroupData.Id));
            new EventModeScrollItem.SelectEventMode { StageGroupId = "DailyGold", IsDailyStage = true }.Dispatch();
            var stages = Shown("Root/EventModeCanvas/NotchSupport/EventStageUI").Cast<EventStageScrollData>().ToList();
            Assert.Equal(new[] { 400001, 400002 }, stages.Select(x => x.StageData.ID));
            Assert.Equal(StageState.ToClear, stages[0].StageData.ClearData.State);
        }

        /// <summary>
        /// The map's event news button opens the portal on the events the server announces: an
        /// event's stages, or a quest group's quests.
        /// </summary>
        [Fact]
        public void TheEventNewsButtonShowsTheAnnouncedEvents()
        {
            CloseAttendancePopup();
            Enter(map => map.Button_EventNews, MVStateModule.State.EventMode);
            Wait(() => Shown("Root/EventModeCanvas/NotchSupport/EventModeUI").Length == 2);

            var events = Shown("Root/EventModeCanvas/NotchSupport/EventModeUI").Cast<EventScrollData>().ToList();
            Assert.Equal(new[] { "Weekend", "SpringQuest" }, events.Select(x => x.EventNewsItem.LinkTarget));
            Assert.IsType<EventModeScrollData>(events[0]);
            Assert.IsType<EventNewsScrollData>(events[1]);
        }
    }
}
