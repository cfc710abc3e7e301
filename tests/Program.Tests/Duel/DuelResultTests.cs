using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.DeulResult;
using ZenviRen.Worldmap;
using Campaign = Program.Tests.Story.CampaignTests;

namespace Program.Tests.Duel
{
    /// <summary>
    /// The result after a duel: the result screen plays the duel's rewards (PlayRewardModule)
    /// and, once they are shown, takes the player's touch; its menu button leads back to where the
    /// duel was started.
    /// </summary>
    public class DuelResultTests : TestHost
    {
        /// <summary>
        /// A campaign stage with no comics starts its duel from the world map; the
        /// scenario's start popup starts it, and the win (the duel's debug menu) gives the stage's
        /// first-win reward, which the result screen plays before it leads back to the map. The
        /// duel's sounds are found by their groups' names: a turn with the rival behind and
        /// under its share of HP plays the winning playlist, and the result the victory's.
        /// </summary>
        [Fact]
        public void AWonStagesResultPlaysItsRewardsThenLeadsBackToTheWorldmap()
        {
            Campaign.LayOutStageMapPrefab();
            Campaign.LayOutDuelSceneBackground();
            CloseAttendancePopup();
            var missing = new List<string>();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (message.StartsWith("Cannot find"))
                    missing.Add(message);
            };
            Application.logMessageReceived += log;
            bool played = false;
            GameSystem.Dispatcher.RegisterHandler<PlayRewardModule.ExitPlayReward>(m => played = true);
            SwitchAndWait(() => new MVStateModule.SwitchToWorldmap().Dispatch(), MVStateModule.State.Worldmap);

            SwitchAndWait(() => new StageInfoScrollItem.StartCampain { StageID = 100002 }.Dispatch(), MVStateModule.State.Duel);
            Assert.Equal("story/100002", User.DuelStage);
            var duelModule = GameSystem.FindModule<DuelModule>();
            var duel = duelModule.Duel;
            Assert.Equal(DuelType.CampaignStage, duel.DuelType);
            // The tutorial's stage picks no deck: the player plays the fallback deck.
            Assert.Equal(ZenviRen.Data.DB.InitialDeckDataRepository.Get("Sandbag(Test)").LeaderCard, duel.UserPlayer.Leader.Name);
            Wait(() => Story.TrialTests.StageStartPopup() != null);
            Click(Story.TrialTests.StageStartPopup(), "ConfirmButton");
            Wait(() => duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo, 3000);
            Assert.True(MasterAudio.SoundGroupExists("Bf_System_MyTurn"));

            // The rival is behind and under its share of HP: the next turn plays the winning music.
            duel.OpponentPlayer.SetHp(1);
            duelModule.AddDuelAction(duel.CreateEndPhaseAction());
            Wait(() => MasterAudio.OnlyPlaylistController.PlaylistName == "MyWinning", 3000);

            var gold = ServerData.User.Money.ReadByKey(MoneyType.Gold).free;
            SwitchAndWait(() => duelModule.AddDuelAction(new EvtaRel.Duel.Action.DuelActionForceDuelWinScript(duel.MyPlayerNo)), MVStateModule.State.DuelResult);
            Assert.Equal(gold + 150, ServerData.User.Money.ReadByKey(MoneyType.Gold).free);
            Assert.Equal(100002, Campaign.MaxFinished());
            Application.logMessageReceived -= log;
            Assert.Equal("DuelVictory", MasterAudio.OnlyPlaylistController.PlaylistName);
            Assert.Empty(missing);
            var ui = GameObject.Find("Root/Canvas/ResultUI").GetComponent<DuelResultUI>();
            Assert.False(ui.Interactable);

            // The reward row shows the stage's rewards, money first, each slot faded in.
            Wait(() => played);
            var slots = GameObject.Find("MainUILayoutCanvas/PlayReward/Product").GetComponentsInChildren<RewardSlot_V2>();
            Assert.Equal(new[] { "Gold +150", "Exp +50" }, slots.Select(s => s.ProductName + " " + s.transform.Find("CountText").GetComponent<Text>().text));
            Assert.All(slots, s => Assert.Equal(1f, s.GetComponentInParent<CanvasGroup>().alpha));
            Assert.True(ui.Interactable);
            SwitchAndWait(() => Click(ui, "GoToMenuButton"), MVStateModule.State.Worldmap);
        }
    }
}
