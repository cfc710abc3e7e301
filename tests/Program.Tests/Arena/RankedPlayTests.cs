using System.Linq;
using System.Reflection;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.UI.Rank;
using ZenviRen.UI.RankingArena;

namespace Program.Tests.Arena
{
    /// <summary>
    /// Ranked play shows the user's tier and starts matchmaking; its match is played in the
    /// server's room to the rank result, which the room counts in both players' records; a win,
    /// also by the rival's concession, pays the tier's win reward, which the result plays, and a
    /// promotion the reached tier's reward, which the result's congratulations popup gives, also
    /// into the last tier. At the last tier it is the ranking arena, whose ranking the server
    /// computes from its players.
    /// </summary>
    public class RankedPlayTests : ArenaTestBase
    {
        /// <summary>
        /// Ranked wins through the test tools (RankingManagerModule's calls); the record comes
        /// back with each reply.
        /// </summary>
        void Win(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                var before = ServerData.User.SeasonRecord.ReadByKey("rankingPVP")?.tierScore;
                var tier = ServerData.User.SeasonRecord.ReadByKey("rankingPVP")?.tier;
                new RankingManagerModule.IncreaseWinCall().Dispatch();
                Wait(() => ServerData.User.SeasonRecord.ReadByKey("rankingPVP")?.tierScore != before
                    || ServerData.User.SeasonRecord.ReadByKey("rankingPVP")?.tier != tier);
            }
        }

        [Fact]
        public void BelowTheLastTierRankedPlayShowsTheTierAndPlaysTheMatchToTheRankResult()
        {
            Win(4);
            Assert.Equal("RankPVP_Bronze1", ServerData.User.SeasonRecord.ReadByKey("rankingPVP").tier);

            // Back from ranked play leaves it.
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(), MVStateModule.State.RankStandby);
            SwitchAndWait(() => new ZenviRen.UI.UIHistoryModule.PopHistory().Dispatch(), MVStateModule.State.MainMenu);

            var panels = Listen<RankPVPUI.Initialize>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(), MVStateModule.State.RankStandby);
            Wait(() => panels.Count == 1);
            Assert.Equal("RankPVP_Bronze1", panels[0].TierName);
            Assert.Equal(1, panels[0].TierIndex);
            Assert.Equal(1, panels[0].CurrentTrophyCount);
            Assert.Equal(3, panels[0].MaxTrophyCount);

            // The panel's start button: the user is in the ranked line with the current deck.
            SwitchAndWait(() => new RankStandByUI.StartDuel().Dispatch(), MVStateModule.State.Matching);
            Wait(() => PVPQueues.IsInQueue(Server, User, "RankingPVP"));

            // Another player in line, not connected: the room plays its side. The user only ends
            // turns, and loses: a trophy less, and the rival's first.
            LayOutPVPEntrance();
            var rival = CreateOtherUser();
            var results = Listen<MVStateModule.SwitchToRankResult>();
            Server.Call(rival, "RankingPVP", "Wait", new JObject { ["deckIndex"] = 0 });
            SwitchAndWait(() => Server.Call(rival, "RankingPVP", "Confirm", new JObject()), MVStateModule.State.Duel);
            Assert.Equal(DuelType.RankingPVP, PlayDuel().DuelType);
            Wait(() => results.Count == 1, 900);
            Assert.False(results[0].IsWin);
            // The client has the record the result screen reads.
            var record = ServerData.User.SeasonRecord.ReadByKey("rankingPVP");
            Assert.Equal(0, record.tierScore);
            Assert.False(record.lastWin);
            Assert.Equal(1, (int)User.Document.Read("seasonRecord", "rankingPVP")["lose"]);
            Assert.Equal(1, (int)rival.Document.Read("seasonRecord", "rankingPVP")["win"]);
            Wait(() => Entered.Contains(MVStateModule.State.RankResult));

            // Back at ranked play, the next match: the rival concedes from its own client. The win
            // is settled in the rival's call, and the user's client gets its record at its finish;
            // it pays the tier's win reward (RankPVPWin_Bronze1), which the result screen plays.
            var gold = ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
            MatchThatTheRivalConcedes();
            Wait(() => Entered.Count(x => x == MVStateModule.State.RankResult) == 2, 900);
            Assert.True(results[1].IsWin);
            Assert.Equal(1, ServerData.User.SeasonRecord.ReadByKey("rankingPVP").tierScore);
            Assert.Equal(gold + 100, ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
            var played = Listen<PlayRewardModule.ExitPlayReward>();
            Wait(() => played.Count == 1);
            var slots = UnityEngine.GameObject.Find("MainUILayoutCanvas/PlayReward/Product").GetComponentsInChildren<RewardSlot_V2>();
            Assert.Equal(new[] { "Gold +100", "Exp +30" }, slots.Select(s => s.ProductName + " " + s.transform.Find("CountText").GetComponent<UnityEngine.UI.Text>().text));

            // A trophy short of the next tier, the next conceded match promotes the user: the
            // reached tier pays its promotion reward (RankPVPPromote_Silver), which the rank
            // result's congratulations popup gives with its reward button.
            Win(1);
            gold = ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
            var rewards = Listen<ModalModule.OpenMailRewardCall>();
            MatchThatTheRivalConcedes();
            Wait(() => Shown<CongratulationsPopup>() != null, 900);
            Assert.Equal("RankPVP_Silver", ServerData.User.SeasonRecord.ReadByKey("rankingPVP").tier);
            Assert.Equal(gold + 100 + 300, ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
            Click(Shown<CongratulationsPopup>(), "Button_GetRewards");
            Wait(() => rewards.Count == 1);
            Assert.Equal(MailTemplate.RANKING_PVP_PROMOTE_REWARD, rewards[0].RewardKey);
            Assert.Equal(new[] { ("Gold", 300), ("Gem", 10) }, rewards[0].RewardDataList.Select(x => (x.ProductName, x.Count)));
            Wait(() => Shown<MailRewardPopup>() != null);

            // Two trophies on, the next conceded match promotes the user into the last tier, whose
            // ranking arena tiers rank above the ranked ones: the result congratulates with the
            // Master reward (RankPVPPromote_Master). The popup's prefab holds the medal's timeline
            // of each tier group, its glow's material and its icon's sprite.
            var popup = Resources.Load<GameObject>("Prefabs/UI/CongratulationsPopup").transform;
            typeof(CongratulationsPopup).GetField("challengeTier", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup.GetComponent<CongratulationsPopup>(),
                Enumerable.Range(0, 5).Select(_ => (PlayableAsset)ScriptableObject.CreateInstance<TimelineAsset>()).ToList());
            popup.Find("MedalTypeGroup/Fx_MedalGlow").GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            popup.Find("MedalTypeGroup/Medal/Medal_V2/Icon").GetComponent<Image>().sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            Win(2);
            MatchThatTheRivalConcedes();
            // The matches' exp has ended the user's level: its popup comes first.
            Wait(() => Shown<UserLevelUpPopup>() != null, 900);
            Click(Shown<UserLevelUpPopup>(), "ConfirmButton");
            Wait(() => Shown<CongratulationsPopup>() != null);
            Assert.Equal("RankPVP_Master", ServerData.User.SeasonRecord.ReadByKey("rankingPVP").tier);
            Click(Shown<CongratulationsPopup>(), "Button_GetRewards");
            Wait(() => rewards.Count == 2);
            Assert.Equal(new[] { ("Gold", 500), ("Gem", 20) }, rewards[1].RewardDataList.Select(x => (x.ProductName, x.Count)));

            void MatchThatTheRivalConcedes()
            {
                SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(), MVStateModule.State.RankStandby);
                SwitchAndWait(() => new RankStandByUI.StartDuel().Dispatch(), MVStateModule.State.Matching);
                Wait(() => PVPQueues.IsInQueue(Server, User, "RankingPVP"));
                Server.Call(rival, "RankingPVP", "Wait", new JObject { ["deckIndex"] = 0 });
                SwitchAndWait(() => Server.Call(rival, "RankingPVP", "Confirm", new JObject()), MVStateModule.State.Duel);
                RunUntil(() => Shown<EndTurnButton>() != null && Shown<EndTurnButton>().Interactable);
                var concede = new DuelActionGiveUpDuel(GameSystem.FindModule<DuelModule>().Duel.MyPlayerNo.GetOppositePlayerNo());
                Server.Call(rival, "PVPRoom", "ExecuteAction", new JObject { ["actionName"] = concede.GetType().Name, ["actionData"] = Newtonsoft.Json.JsonConvert.SerializeObject(concede, EvtaRel.Duel.Duel.SerializerSettings) });
            }
        }

        [Fact]
        public void AtTheLastTierRankedPlayIsTheRankingArena()
        {
            Win(9);
            Assert.Equal("RankPVP_Master", ServerData.User.SeasonRecord.ReadByKey("rankingPVP").tier);

            var seasonKey = "rankingArena:" + PVPSeasons.SeasonNumber(ServerClock.Now);
            var rival = CreateOtherUser();
            var below = CreateOtherUser();
            WriteSeasonRecord(rival, seasonKey, "Arena_Gold", 320, 12);
            WriteSeasonRecord(User, seasonKey, "Arena_Silver", 150, 6);
            WriteSeasonRecord(below, seasonKey, "Arena_Bronze", 20, 1);

            var arenas = Listen<RankingArenaUI.Initialize>();
            var panels = Listen<RankPVPUI.Initialize>();
            SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch(), MVStateModule.State.RankStandby);
            Wait(() => arenas.Count == 1);
            Assert.Empty(panels);

            var arena = arenas[0];
            Assert.Equal(150, arena.MyScore);
            Assert.Equal(PVPSeasons.SeasonStart(PVPSeasons.SeasonNumber(ServerClock.Now) + 1), arena.EndTime);
            var names = new[] { NameOf(rival), NameOf(User), NameOf(below) };
            Assert.Equal(names, arena.Top100RankList.Select(x => x.UserName).Where(names.Contains));
            var mine = Assert.Single(arena.MyRankList, x => x.IsMyRank);
            Assert.Equal("Silver", mine.Icon);
            Assert.Equal(arena.Top100RankList.Single(x => x.IsMyRank).Rank, mine.Rank);
        }
    }
}
