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
    /// Jobs 10 and 11 joined: the home map's buttons enter the special missions and the event
    /// portal (its daily events, or the events announced), whose screens show the tables'
    /// chapters and events. The screens' parts are in
    /// their scenes, awake and started before the state's modules come in and fill them.
    /// </summary>
    public class ModesScreenTests : TestHost
    {
        /// <summary>
        /// The scene as its scene file holds it: its camera and, under its root, its screen's parts.
        /// </summary>
        static void LayOut(string scene, string root, string parent, params Type[] parts)
        {
            EngineHost.RegisterScene(scene, () =>
            {
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                var canvas = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(root));
                canvas.name = root;
                foreach (var part in parts)
                    canvas.transform.Find(parent + part.Name).GetComponent(part);
            });
        }

        /// <summary>
        /// The event portal's scene: its list of events, an event's stages and its quests.
        /// </summary>
        internal static void LayOutEventModeScene()
        {
            LayOut("EventModeScene", "Root", "EventModeCanvas/NotchSupport/", typeof(EventModeUI), typeof(EventStageUI), typeof(EventQuestUI));
        }

        static IScrollItemData[] Shown(string part)
        {
            return GameObject.Find(part + "/ScrollRect").GetComponent<MVScrollRect>().GetData().ToArray();
        }

        void Enter(Func<HomeMenuMap, UnityEngine.UI.Button> button, MVStateModule.State state)
        {
            CloseAttendancePopup();
            SwitchAndWait(() => button(GameObject.Find("HomeMenuMap").GetComponent<HomeMenuMap>()).onClick.Invoke(), state);
        }

        /// <summary>
        /// Job 10: the map's special mission button; the screen shows the mission table's chapter
        /// with its missions.
        /// </summary>
        [Fact]
        public void TheSpecialMissionButtonShowsTheChapters()
        {
            LayOut("SpecialMissionScene", "SpecialMissionCanvas", "", typeof(SpecialMissionUI), typeof(StageDifficultyPopup), typeof(SpecialMissionRewardPopup));
            Enter(map => map.Button_SpecialMission, MVStateModule.State.SpecialMission);

            var chapter = (ChapterScrollData)Assert.Single(Shown("SpecialMissionCanvas/SpecialMissionUI"));
            Assert.Equal(new[] { 200001, 200002, 200003 }, chapter.ChapterDataList[(int)StageDifficulty.Normal].Missions.Select(x => x.ID));
        }

        /// <summary>
        /// Job 11: the map's portal button opens the daily events; an event's card shows its
        /// stages from the event table.
        /// </summary>
        [Fact]
        public void ThePortalButtonShowsTheDailyEventsAndTheirStages()
        {
            LayOutEventModeScene();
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
            LayOutEventModeScene();
            Enter(map => map.Button_EventNews, MVStateModule.State.EventMode);
            Wait(() => Shown("Root/EventModeCanvas/NotchSupport/EventModeUI").Length == 2);

            var events = Shown("Root/EventModeCanvas/NotchSupport/EventModeUI").Cast<EventScrollData>().ToList();
            Assert.Equal(new[] { "Weekend", "SpringQuest" }, events.Select(x => x.EventNewsItem.LinkTarget));
            Assert.IsType<EventModeScrollData>(events[0]);
            Assert.IsType<EventNewsScrollData>(events[1]);
        }
    }
}
