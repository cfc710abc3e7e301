using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Duel;
using EvtaRel;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using Xunit;
using ZenviRen;
using ZenviRen.DeckEditor;
using ZenviRen.Presentation;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.RankingArena;
using BattlefieldBackground = ZenviRen.DuelScene.BattlefieldBackground;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The laboratory lists its modes, the lab arena with the season the server runs and
    /// the reward of the season the user played before; the lab arena's start leads through its
    /// deck to the line and the room's duel, whose result counts in the season's record. The lab
    /// arena's ranking is the server's order of its players. The slot machine's start leads to
    /// the roulette deck's editor and its duel.
    /// </summary>
    public class LaboratoryTests : ArenaTestBase
    {
        /// <summary>
        /// The contents deck editor's scene: its screen, awake with the scene.
        /// </summary>
        public LaboratoryTests()
        {
            UnityEngine.EngineHost.RegisterScene("ContentsDeckEditorScene", () =>
                UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("ContentsDeckEditorUI")).GetComponent<ContentsDeckEditorUI>());
        }

        [Fact]
        public void TheLabArenaDuelIsPlayedInTheRoomToTheSeasonRecord()
        {
            var season = PVPSeasons.SeasonNumber(ServerClock.Now);
            WriteSeasonRecord(User, "labArena:" + (season - 1), "LabArena_Silver", 150, 4);

            var inits = Listen<LaboratoryUI.Initialize>();
            var waitsFinished = Listen<SceneTransition.ManualWaitFinish>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Laboratory).Dispatch(), MVStateModule.State.Laboratory);
            Wait(() => inits.Count == 1);

            var contents = inits[0].ContentsDataDic;
            Assert.Equal(new[] { DuelType.LabArena, DuelType.Infinity, DuelType.SlotPVP }, contents.Keys);
            var labArena = contents[DuelType.LabArena];
            Assert.Equal(PVPSeasons.SeasonStart(season), labArena.StartTime);
            Assert.Equal(PVPSeasons.SeasonStart(season + 1), labArena.EndTime);
            // Last season's reward waits: the user was ranked in it.
            Assert.True(labArena.IsReward);
            Assert.True(labArena.IsReceiveReward);
            Assert.Null(contents[DuelType.Infinity].EndTime);
            // The scene transition ends once the season is in.
            Assert.Single(waitsFinished);

            // The lab arena's start leads to its deck, whose start puts the user in line.
            var editors = Listen<ContentsDeckEditorUI.Initialize>();
            SwitchAndWait(labArena.OnClickStart, MVStateModule.State.ContentsDeckEditor);
            Assert.Equal(DuelType.LabArena, Assert.Single(editors).DuelType);
            SwitchAndWait(() => Click(Shown<ContentsDeckEditorUI>(), "StartButton"), MVStateModule.State.Matching);
            Wait(() => PVPQueues.IsInQueue(Server, User, "LabArena"));
            // Back leaves the line for the lab arena's deck again.
            SwitchAndWait(() => new ZenviRen.UI.UIHistoryModule.PopHistory().Dispatch(), MVStateModule.State.ContentsDeckEditor);
            Assert.False(PVPQueues.IsInQueue(Server, User, "LabArena"));
            Assert.Equal(DuelType.LabArena, editors.Last().DuelType);
            SwitchAndWait(() => Click(Shown<ContentsDeckEditorUI>(), "StartButton"), MVStateModule.State.Matching);

            // Another player with a lab arena deck, not connected: the room plays its side. The
            // user only ends turns and loses; the finish the client reports counts the loss.
            LayOutPVPEntrance();
            // The lab arena's duel shows the laboratory's background, one of the duel scene's.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "DuelScene")
                    UnityEngine.GameObject.Find("Back Layers/Background").GetComponent<BattlefieldBackground>().Data.Add(
                        new BattlefieldBackground.TextureData { name = "Laboratory", Elements = new List<BattlefieldBackground.BackgroundElement>() });
            };
            var rival = CreateOtherUser();
            var results = Listen<MVStateModule.SwitchToLabArenaResult>();
            Server.Call(rival, "LabArena", "Wait", new JObject());
            SwitchAndWait(() => Server.Call(rival, "LabArena", "Confirm", new JObject()), MVStateModule.State.Duel);
            Assert.Equal(DuelType.LabArena, PlayDuel().DuelType);
            Wait(() => results.Count == 1, 900);
            Assert.False(results[0].IsWin);
            var record = User.Document.Read("seasonRecord", "labArena:" + season);
            Assert.Equal(1, (int)record["lose"]);
            Assert.Equal(0, (int)record["tierScore"]);
            Wait(() => Entered.Contains(MVStateModule.State.LabArenaResult));
            // The result looks the season's promotion mails up from the last lab arena play.
            Assert.NotNull(ServerData.User.LastPlayTime.TryRead().labArena);
        }

        [Fact]
        public void TheSlotMachineDuelIsPlayedWithTheRouletteDeckEditedInTheLaboratory()
        {
            var inits = Listen<LaboratoryUI.Initialize>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Laboratory).Dispatch(), MVStateModule.State.Laboratory);
            Wait(() => inits.Count == 1);

            // The slot machine's start opens the contents deck editor on the roulette deck, which a
            // new user has without event cards: the editor lets it start.
            var editors = Listen<ContentsDeckEditorUI.Initialize>();
            var valid = Listen<DeckValidHelper.UpdateDeckValid>();
            SwitchAndWait(inits[0].ContentsDataDic[DuelType.SlotPVP].OnClickStart, MVStateModule.State.ContentsDeckEditor);
            Assert.Equal(DuelType.SlotPVP, Assert.Single(editors).DuelType);
            var deckModule = GameSystem.FindModule<DeckModule>();
            var starterDeck = deckModule.GetDeckInfo(DeckType.Default);
            var rouletteDeck = deckModule.GetDeckInfo(DeckType.Laboratory_Roulette);
            Assert.Equal(DeckValidType.Valid, valid.Last().DeckValidType);
            // The starter deck's event cards are no roulette deck's.
            Assert.Equal(DeckValidType.UnavailableAction, DeckValidHelper.GetDeckValidType(starterDeck.Cards.Select(card => card.CardName).ToList(), DeckType.Laboratory_Roulette));

            // A leader the user has just got, picked in the editor, is saved to the roulette deck
            // alone.
            User.Document.Write("leader", "BlackPantherTChalla", new JObject { ["leaderName"] = "BlackPantherTChalla" });
            new LeaderScrollItem.SelectLeader { LeaderName = "BlackPantherTChalla" }.Dispatch();
            Wait(() => deckModule.GetDeckInfo(DeckType.Laboratory_Roulette).LeaderCard == "BlackPantherTChalla");
            Assert.Equal("BlackPantherTChalla", (string)User.Document.Read("contentsDeck", "Laboratory_Roulette")["leaderName"]);
            Assert.Equal(starterDeck.LeaderCard, deckModule.GetDeckInfo(DeckType.Default).LeaderCard);

            // The editor's start button: the slot-machine duel, the user's side playing the roulette
            // deck, up to its first turn's spin.
            SwitchAndWait(() => Click(Shown<ContentsDeckEditorUI>(), "StartButton"), MVStateModule.State.Duel);
            Wait(() => GameSystem.FindModule<DuelModule>().Duel != null && GameSystem.FindModule<DuelModule>().Duel.Phase == Phase.SlotSpinningPhase);
            var duel = Assert.IsType<SlotMachineDuel>(GameSystem.FindModule<DuelModule>().Duel);
            var me = duel.GetPlayer(PlayerNo.Player1);
            Assert.Equal("BlackPantherTChalla", me.Leader.Name);
            Assert.Equal(rouletteDeck.Cards.Select(card => card.CardName).OrderBy(x => x), me.GetDeck().GetCards().Select(card => card.Name).OrderBy(x => x));
        }

        [Fact]
        public void TheLabArenaRankingIsTheServersOrderOfItsPlayers()
        {
            var seasonKey = "labArena:" + PVPSeasons.SeasonNumber(ServerClock.Now);
            var first = CreateOtherUser();
            var tied = CreateOtherUser();
            var last = CreateOtherUser();
            WriteSeasonRecord(first, seasonKey, "LabArena_Gold", 250, 9);
            WriteSeasonRecord(tied, seasonKey, "LabArena_Silver", 120, 6);
            WriteSeasonRecord(User, seasonKey, "LabArena_Silver", 120, 5);
            WriteSeasonRecord(last, seasonKey, "LabArena_Bronze", 40, 1);

            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Laboratory).Dispatch(), MVStateModule.State.Laboratory);
            ZenviRen.Protocol.LabArena_ReadRanking.Ret ranking = null;
            GameSystem.FindModule<SELRINOR.Network.RPCModule>().LabArena.ReadRankingAsync(r => ranking = r, e => Assert.Fail(e.msg));
            Wait(() => ranking != null);

            var seeded = new[] { first.Id, tied.Id, User.Id, last.Id };
            // Higher score first; the tie goes to more wins.
            Assert.Equal(seeded, ranking.topRankers.Where(x => seeded.Contains(x.userId)).Select(x => x.userId));
            var ranks = ranking.topRankers.Where(x => seeded.Contains(x.userId)).Select(x => x.rank).ToList();
            Assert.Equal(ranks.OrderBy(x => x), ranks);
            Assert.Equal(User.Id, ranking.myInfo.userId);
            Assert.Contains(ranking.nearbyRankers, x => x.userId == User.Id);

            var rows = ranking.topRankers.Select(x => ArenaScrollData.CreateLabArenaScrollData(x, ranking.userCaches[x.userId])).ToList();
            var mine = rows.Single(x => x.IsMyRank);
            Assert.Equal(ranking.myInfo.rank, mine.Rank);
            Assert.Equal("Silver", mine.Icon);
            Assert.Equal(NameOf(first), rows.Single(x => x.Rank == ranks[0]).UserName);
        }
    }
}
