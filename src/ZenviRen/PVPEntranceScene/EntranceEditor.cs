/*
 * Gives the editor two play-mode inspector buttons that start the PVP entrance scene without real
 * duel data. Each button builds a PVPEntranceStart message with both parameters null and
 * dispatches it. The plain start first makes sure a SoundModule exists, loading the sound scene
 * before dispatching if it does not. The delayed start skips that check and sets the debug delay
 * flag.
 */
namespace ZenviRen.PVPEntranceScene
{
    #pragma warning disable CS0436
    using Sirenix.OdinInspector;
    #pragma warning restore CS0436
    using UnityEngine;
    using ZenviRen.Sound;
    using ZenviRen.DebugMenu;
    using Melvezo;
    using IxmeZa;
    using static ZenviRen.Data.DB;
    using EvtaRel.Duel;
    using ZenviRen.Localization;
    using static ZenviRen.PVPEntranceScene.EntranceMessage;

    public class EntranceEditor : MonoBehaviour
    {
        #pragma warning disable CS0436
        /// <summary>
        /// Odin draws this as a large inspector button, disabled in edit mode, so it can only be
        /// pressed while the game runs.
        /// </summary>
        [DisableInEditorMode]
        [Button(ButtonSizes.Large)]
        private void StartEntranceScene()
        {
            // With no SoundModule loaded, the dispatch waits in the callback until the sound scene
            // has loaded.
            if (GameSystem.FindModule<SoundModule>() == null)
            {
                Chore.Execute(DebugMenuController.LoadSoundScene(() =>
                {
                    var msg = new PVPEntranceStart();

                    msg.DuelSceneParameter = null;
                    msg.DuelParameter = null;
                    msg.DelayedStartDebug = false;
                    msg.Dispatch();
                }));

                // Returning here keeps the message from being dispatched a second time.
                return;
            }

            var startMsg = new PVPEntranceStart();

            startMsg.DuelSceneParameter = null;
            startMsg.DuelParameter = null;
            startMsg.DelayedStartDebug = false;
            startMsg.Dispatch();
        }

        [DisableInEditorMode]
        [Button(ButtonSizes.Large)]
        private void StartEntranceSceneDelayed()
        {
            var msg = new PVPEntranceStart();

            msg.DuelSceneParameter = null;
            msg.DuelParameter = null;
            msg.DelayedStartDebug = true;
            msg.Dispatch();
        }
        #pragma warning restore CS0436
    }
}
