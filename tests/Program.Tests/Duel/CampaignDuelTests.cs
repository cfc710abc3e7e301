using System;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.Worldmap;
using Campaign = Program.Tests.Story.CampaignTests;
using UsedZone = ZenviRen.DuelScene.UsedZone;

namespace Program.Tests.Duel
{
    /// <summary>
    /// A campaign duel: the stage keeps the libraries and used zones hidden for
    /// the whole duel.
    /// </summary>
    public class CampaignDuelTests : TestHost
    {
        /// <summary>
        /// Stage 100002 from the world map, played: on each of the player's main phases the player
        /// plays the first card of the hand that a slot takes, else ends the phase. The cards sent
        /// to the hidden used zones are made and settle there, and the duel goes on to its result.
        /// </summary>
        [Fact]
        public void ACampaignDuelPlaysPastItsHiddenUsedZonesToItsResult()
        {
            Campaign.LayOutStageMapPrefab();
            Campaign.LayOutDuelSceneBackground();
            CloseAttendancePopup();
            SwitchAndWait(() => new MVStateModule.SwitchToWorldmap().Dispatch(), MVStateModule.State.Worldmap);
            // The stage's duel is clock-seeded: the test seeds it, for one same game each run.
            GameSystem.Dispatcher.RegisterHandler<MVStateModule.SwitchToDuel>(m => m.DuelParameter.RandomSeed = 5);
            SwitchAndWait(() => new StageInfoScrollItem.StartCampain { StageID = 100002 }.Dispatch(), MVStateModule.State.Duel);
            Wait(() => Story.TrialTests.StageStartPopup() != null);
            Click(Story.TrialTests.StageStartPopup(), "ConfirmButton");

            var duelModule = GameSystem.FindModule<DuelModule>();
            var duel = duelModule.Duel;
            var hand = GameSystem.FindModule<MyPlayerHandModule>();
            var zones = new[] { "MyCardstack", "OpponentCardstack" }
                .Select(s => GameObject.Find("Root/Battlefield/SlotLayer/" + s + "/UsedZone").GetComponent<UsedZone>()).ToArray();
            Func<Func<bool>, Func<bool>> playing = until => () =>
            {
                if (duel.Phase == Phase.MainPhase && duel.TurnSide == duel.MyPlayerNo && hand.IsMyTurnAndPhase && !hand.IsInputLocked())
                {
                    var play = duel.UserPlayer.GetHand().GetCardList()
                        .SelectMany(c => Enum.GetValues(typeof(SlotEnum)).Cast<SlotEnum>()
                            .Select(s => DuelProcessor.CreateUseCardAction(duel.DuelType, duel.MyPlayerNo, c.CardId, s, hand.GetCard(c.CardId).CardType)))
                        .FirstOrDefault(duelModule.IsValidAction);
                    duelModule.AddDuelAction(play ?? duel.CreateEndPhaseAction());
                }
                return until();
            };

            // A card goes to a used zone, still hidden: it is made there, awake.
            Wait(playing(() => zones.Any(z => z.Count > 0)), 3000);
            var zone = zones.First(z => z.Count > 0);
            Assert.Equal(0f, zone.GetComponent<CanvasGroup>().alpha);
            Assert.True(zone.transform.GetChild(zone.transform.childCount - 1).gameObject.activeInHierarchy);

            Wait(playing(() => Entered.Contains(MVStateModule.State.DuelResult)), 6000);
            Assert.Null(User.DuelKind);
        }
    }
}
