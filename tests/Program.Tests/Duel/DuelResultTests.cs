using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.UI;
using ZenviRen.UI.DeulResult;

namespace Program.Tests.Duel
{
    /// <summary>
    /// Job 7, the result after a duel: the result screen plays the duel's rewards (PlayRewardModule)
    /// and, once they are shown, takes the player's touch; its menu button leads back to where the
    /// duel was started.
    /// </summary>
    public class DuelResultTests : TestHost
    {
        /// <summary>
        /// The result scene as its scene file holds it: the result UI with the battlefields'
        /// backgrounds (the first, the empty one), the profile and the reward row of the main
        /// layout, the overlay, and the history button.
        /// </summary>
        static void LayOutDuelResultScene()
        {
            EngineHost.RegisterScene("DuelResultScene", () =>
            {
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                foreach (var name in new[] { "Root", "MainUILayoutCanvas", "OverlayCanvas", "HistoryButton" })
                    Object.Instantiate(Resources.Load<GameObject>(name)).name = name;
                var ui = GameObject.Find("Root").transform.Find("Canvas/ResultUI").GetComponent<DuelResultUI>();
                ui.transform.Find("battlefieldBackground").GetComponent<BattlefieldBackground>().Data
                    .Add(new BattlefieldBackground.TextureData { name = "Empty", backgroundPath = "Textures/Battlefield/Empty" });
                var layout = GameObject.Find("MainUILayoutCanvas").transform;
                layout.Find("UserProfile");
                layout.Find("PlayReward/Product");
                layout.Find("PlayReward/PlusSlot");
                GameObject.Find("OverlayCanvas").transform.Find("Transition");
            });
        }

        [Fact]
        public void TheResultPlaysTheRewardsThenLeadsBackToTheBattleScreen()
        {
            LayOutDuelResultScene();
            CloseAttendancePopup();
            bool played = false;
            GameSystem.Dispatcher.RegisterHandler<PlayRewardModule.ExitPlayReward>(m => played = true);

            // The AI practice duel, given up from the options as soon as it has started.
            SwitchAndWait(() => DuelFactory.CreateDuel(900000), MVStateModule.State.Duel);
            SwitchAndWait(() => GameSystem.FindModule<DuelSceneMainModule>().ExitDuel(true), MVStateModule.State.DuelResult);
            var ui = GameObject.Find("Root/Canvas/ResultUI").GetComponent<DuelResultUI>();
            Assert.False(ui.Interactable);

            Wait(() => played);
            Assert.True(ui.Interactable);
            SwitchAndWait(() => Click(ui, "GoToMenuButton"), MVStateModule.State.Battle);
        }
    }
}
