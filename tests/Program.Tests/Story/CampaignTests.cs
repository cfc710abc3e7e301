using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.Worldmap;

namespace Program.Tests.Story
{
    /// <summary>
    /// The campaign, from the main menu to the world map, a stage's comics and the story
    /// the server keeps; a stage's duel, won, and its result: Duel/DuelResultTests.cs.
    /// </summary>
    public class CampaignTests : IDisposable
    {
        readonly TestHost host = new TestHost();

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// The comics scene as the engine loads it: the book with its pages, the camera, and the
        /// buttons and transition images the comics modules look up.
        /// </summary>
        internal static void LayOutComicsScene(int pageCount)
        {
            var root = new GameObject("Root");
            new GameObject("ComicsCamera", typeof(Camera)).transform.SetParent(root.transform);
            var canvas = new GameObject("ComicsCanvas", typeof(RectTransform), typeof(Canvas));
            canvas.transform.SetParent(root.transform);
            var screen = new GameObject("TargetScreen", typeof(RectTransform));
            screen.transform.SetParent(canvas.transform);
            ((RectTransform)screen.transform).sizeDelta = new Vector2(1920, 1080);
            var book = new GameObject("ComicsBook", typeof(RectTransform));
            book.transform.SetParent(canvas.transform);
            ((RectTransform)book.transform).sizeDelta = new Vector2(1920, 1080);
            for (int i = 0; i < pageCount; ++i)
            {
                var page = new GameObject("Page" + (i + 1), typeof(RectTransform), typeof(ComicsPage));
                page.transform.SetParent(book.transform);
                // Later pages turn over with the page curl.
                if (i > 0)
                    page.GetComponent<ComicsPage>().SetTransitionType(ZenviRen.Presentation.Transition.EffectType.PageCurl);
            }
            var transition = new GameObject("Transition", typeof(RectTransform));
            transition.transform.SetParent(book.transform);
            new GameObject("CaptureCamera", typeof(Camera)).transform.SetParent(transition.transform);
            new GameObject("PrevRT", typeof(RectTransform), typeof(RawImage)).transform.SetParent(transition.transform);
            new GameObject("NextRT", typeof(RectTransform), typeof(RawImage)).transform.SetParent(transition.transform);

            var ui = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
            new GameObject("Next", typeof(RectTransform)).transform.SetParent(ui.transform);
            new GameObject("AskSkipComics", typeof(RectTransform)).transform.SetParent(ui.transform);
            var bottom = new GameObject("BottomButtons", typeof(RectTransform));
            bottom.transform.SetParent(ui.transform);
            var changeView = new GameObject("ChangeViewButton", typeof(RectTransform), typeof(Button));
            changeView.transform.SetParent(bottom.transform);
            // The button's label, in a font as an authored Text has one.
            var label = new GameObject("Text", typeof(RectTransform), typeof(Text));
            label.GetComponent<Text>().font = Resources.Load<Font>("Fonts/NotoSans-Medium");
            label.transform.SetParent(changeView.transform);
        }

        /// <summary>
        /// The world map's page prefab as the asset holds it: its stage list lays out one
        /// StageInfoScrollItem per stage in a row.
        /// </summary>
        internal static void LayOutStageMapPrefab()
        {
            var stageMap = Resources.Load<StageMap>("Prefabs/CampaignMode/StageMap");
            var scroll = stageMap.transform.Find("scrollRect").GetComponent<MVScrollRect>();
            TestHost.LayOutScrollList<HorizontalLayoutGroup>(scroll);
            // The item's parts that the prefab holds as concrete kinds: the character's image and
            // the opponent leader's card.
            var item = scroll.transform.Find("itemSample");
            item.Find("Character").GetComponent<Image>();
            item.Find("CARD_Leader").GetComponent<CardViewImage>();
            item.GetComponent<StageInfoScrollItem>();
        }

        [Fact]
        public void AStagesComicsPlayThroughAndTheWorldMapComesBack()
        {
            LayOutStageMapPrefab();
            EngineHost.RegisterScene("StoryCH1Comics_P2", () => LayOutComicsScene(2));
            // The stages before it cleared, as the first-run tutorial leaves them.
            Assert.Null(host.Call((done, fail) => host.Rpc.Testing.SetStoryProgressAsync("story", "100002", r => done(), e => fail(e.msg))));

            host.SwitchAndWait(() => new MVStateModule.SwitchToWorldmap().Dispatch(), MVStateModule.State.Worldmap);
            Assert.Equal("WorldmapScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // The stage's button on the map: stage 3 is its chapter's comics alone.
            host.SwitchAndWait(() => new StageInfoScrollItem.StartCampain { StageID = 100003 }.Dispatch(), MVStateModule.State.CampaignComics);
            var comics = GameSystem.FindModule<ComicsBookModule>();
            Assert.NotNull(comics);
            // The server was told the stage started.
            host.Wait(() => host.User.DuelKind == "Story");
            Assert.Equal("story/100003", host.User.DuelStage);

            // The first page is shown once the server answered; a touch turns to the last page,
            // which ends the book.
            host.Wait(() => comics.GetCurrentPage().gameObject.activeSelf);
            host.SwitchAndWait(() => new MVUIInputModule.MVUIDown().Dispatch("Next"), MVStateModule.State.Worldmap);

            Assert.Null(host.User.DuelKind);
            Assert.Equal("100003", (string)host.User.Document.Read("story", "story")["lastPlayed"]);
            // The comics stage, which has no duel to win, is cleared. It is the campaign's last: the
            // world map opens again on its page, with no stage left to clear.
            Assert.Equal(StageState.Cleared, DB.CampaignStageDataManager.GetStageDataByID(100003).ClearData.State);
            var map = TestHost.Shown<StageMap>();
            Assert.Equal(1, map.Data.Page);
            Assert.DoesNotContain(map.Data.Stages, x => x.ClearData.State == StageState.ToClear);
        }

        /// <summary>
        /// The duel scene's background as the scene holds it: the list of battlefields, the
        /// stages' one among them.
        /// </summary>
        internal static void LayOutDuelSceneBackground()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "DuelScene")
                    return;
                var background = GameObject.Find("Back Layers/Background").GetComponent<ZenviRen.DuelScene.BattlefieldBackground>();
                var list = (List<ZenviRen.DuelScene.BattlefieldBackground.TextureData>)typeof(ZenviRen.DuelScene.BattlefieldBackground)
                    .GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(background);
                list.Add(new ZenviRen.DuelScene.BattlefieldBackground.TextureData
                {
                    name = "Battlefield_NewYork",
                    Elements = new List<ZenviRen.DuelScene.BattlefieldBackground.BackgroundElement>(),
                });
            };
        }

        /// <summary>
        /// The story row's last stage finished, as StoryHistoryModule answers it; null when it
        /// has none.
        /// </summary>
        internal static int? MaxFinished()
        {
            var type = typeof(ComicsBookModule).Assembly.GetType("ZenviRen.StoryHistoryModule+GetMaxFinishedQuery", true);
            var query = (QueryBase)Activator.CreateInstance(type, DuelType.CampaignStage, StageDifficulty.Normal);
            return query.Query() ? (int?)type.GetField("LastID").GetValue(query) : null;
        }

        void PlayStage(int stageID, bool isWin, List<bool> stars)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            bool done = false;
            rpc.Story.StartAsync("story", stageID.ToString(), 0, r => done = true, e => Assert.Fail(e.msg));
            host.Wait(() => done);
            done = false;
            rpc.Story.FinishAsync("story", stageID.ToString(), DuelFinishRecord.CreateDummy(isWin), stars, r => done = true, e => Assert.Fail(e.msg));
            host.Wait(() => done);
        }

        [Fact]
        public void AClearedStageMovesTheCampaignOn()
        {
            PlayStage(100001, true, new List<bool> { true, false, true });

            Assert.Equal(100001, MaxFinished());
            var history = GameSystem.FindModule<ServerDataModule>().User.StoryHistory.ReadByKey("100001");
            Assert.True(history.star1 && !history.star2 && history.star3);

            // The world map opens on the next stage, now the one to clear.
            LayOutStageMapPrefab();
            host.SwitchAndWait(() => new MVStateModule.SwitchToWorldmap().Dispatch(), MVStateModule.State.Worldmap);
            Assert.Equal(100002, DB.CampaignStageDataManager.GetSucceedingStageID());
            Assert.Equal(StageState.Cleared, DB.CampaignStageDataManager.GetStageDataByID(100001).ClearData.State);
            Assert.Equal(StageState.ToClear, DB.CampaignStageDataManager.GetStageDataByID(100002).ClearData.State);
        }

        [Fact]
        public void ALostStageIsNotCleared()
        {
            PlayStage(100001, false, new List<bool> { true, true, true });

            Assert.Null(MaxFinished());
            Assert.Null(GameSystem.FindModule<ServerDataModule>().User.StoryHistory.ReadByKey("100001"));
            Assert.Equal(DB.CampaignStageDataManager.GetFirstStageID(), DB.CampaignStageDataManager.GetSucceedingStageID());
        }
    }
}
