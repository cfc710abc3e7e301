/*
 * Saves the running duel when the app is paused or quitting. On the first quit request it cancels
 * the quit, saves, and then requests the quit again.
 */
using Melvezo;
using UnityEngine;
using EvtaRel;
using Action = System.Action;

namespace ZenviRen.DuelScene
{
    class QuitApplicationOnDuelModule : Module
    {
        bool isQuit;

        [Handler]
        private void HandlerOnQuit(Melvezo.InitialExecution.Quitting msg)
        {
            if (!isQuit)
            {
                Application.CancelQuit();
                SaveDuel();
                Debug.Log("Quit");
                // The flag is set before Application.Quit, so a repeated quit request reaching
                // this handler goes through instead of being cancelled again.
                isQuit = true;
                Application.Quit();
            }
        }

        [Handler]
        private void HandlerOnPause(Melvezo.InitialExecution.Paused msg)
        {
            // Only pausing saves; resuming does nothing.
            if (msg.Pause)
            {
                Debug.Log("Pause");
                SaveDuel();
            }
        }

        private void SaveDuel()
        {
            var currSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var duelModule = GameSystem.FindModule<DuelModule>();

            // Saving is skipped silently if either module, the duel or the scene parameter is
            // missing.
            if (duelModule == null || currSceneModule == null)
                return;

            var duel = duelModule.Duel;
            var duelSceneParam = currSceneModule.DuelSceneParameter;

            if (duel == null || duelSceneParam == null)
                return;

            DuelSnapshot.SaveCurrentDuel(duel, duelSceneParam);
        }
    }
}
