using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.UI.Modal;

namespace Program.Tests.Story
{
    /// <summary>
    /// The trial screen's stage popup starts the stage's duel against the ladder's
    /// opponent; the duel, played by the AI on both sides, reports its result to the server.
    /// </summary>
    public class TrialTests
    {
        /// <summary>
        /// The shown stage start popup (an internal type of the program), or null.
        /// </summary>
        internal static Component StageStartPopup()
        {
            var type = typeof(ModalModule).Assembly.GetType("ZenviRen.UI.StageStartPopup", true);
            return Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ATrialStageStartsFromItsPopupPlaysAndReportsItsResult()
        {
            using (var host = new TestHost())
            {
                GameSystem.Config.SetBool("AutoPVE", true);
                host.CloseAttendancePopup();
                // The trial duel opens with the slots' entrance effect, whose prefab's director
                // holds a timeline.
                Resources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/Fx_Duel_Slot").GetComponent<PlayableDirector>().playableAsset =
                    ScriptableObject.CreateInstance<TimelineAsset>();
                bool shown = false;
                GameSystem.Dispatcher.RegisterHandler<OperationMessage.InitStageCall>(m => shown = true);
                host.SwitchAndWait(() => new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch(), MVStateModule.State.Operation);
                host.Wait(() => shown);

                // The current stage's icon opens its start popup; its button starts the duel.
                new ModalModule.OpenOperationStartMessage { StageID = 300001, IsPresentationOn = true }.Dispatch();
                host.Wait(() => StageStartPopup() != null);
                host.SwitchAndWait(() => TestHost.Click(StageStartPopup(), "ConfirmButton"), MVStateModule.State.Duel);
                Assert.Equal("operation/300001", host.User.DuelStage);
                var duel = GameSystem.FindModule<DuelModule>().Duel;
                Assert.Equal(DuelType.Trial, duel.DuelType);
                Assert.Equal(ZenviRen.Data.DB.OperationDataManager.GetDeckInfo("Rookie").LeaderCard, duel.GetPlayer(PlayerNo.Player2).Leader.Name);

                // The opponent's draws after its cards flew back onto its library find the pile.
                var pileErrors = new System.Collections.Generic.List<string>();
                Application.logMessageReceived += (message, stack, type) =>
                {
                    if (type == LogType.Exception && stack.Contains("GetTopTransform"))
                        pileErrors.Add(message);
                };
                DuelSceneEndModule.DuelEndMessage end = null;
                GameSystem.Dispatcher.RegisterHandler<DuelSceneEndModule.DuelEndMessage>(m => end = m);
                host.Wait(() => end != null, 20000);
                Assert.Empty(pileErrors);
                host.Wait(() => host.User.DuelKind == null);
                var story = host.User.Document.Read("story", "operation");
                Assert.Equal(end.IsWin ? "300001" : null, (string)story["maxFinished"]);
            }
        }
    }
}
