using System;
using System.Linq;
using IxmeZa;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;
using EvtaRel;
using ZenviRen.Protocol;

namespace Program.Tests.Daily
{
    /// <summary>
    /// The program started from the example's start scene and at the main menu, with the
    /// logged-in user on the in-process server.
    /// </summary>
    public abstract class DailyTestBase : IDisposable
    {
        protected ServerDataModule serverData;
        protected GameServer server;
        protected ServerUser user;

        protected DailyTestBase()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            SwitchAndWait(() => Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null), MVStateModule.State.MainMenu);

            serverData = GameSystem.FindModule<ServerDataModule>();
            server = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);
            user = server.Users.Single(u => u.Id == serverData.UserId);

            // The new day's login opens the attendance popup over the main menu; the player
            // closes it.
            Wait(() => Shown<ZenviRen.UI.AttendanceCheckPopup_new>() != null);
            Click(Shown<ZenviRen.UI.AttendanceCheckPopup_new>(), "Button_Close");
            Wait(() => Shown<ZenviRen.UI.AttendanceCheckPopup_new>() == null);
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        /// <summary>
        /// Runs frames until the state is entered.
        /// </summary>
        protected static void SwitchAndWait(Action start, MVStateModule.State state)
        {
            bool entered = false;
            bool listening = false;
            if (GameSystem.IsInitialized)
            {
                GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => entered |= m.State == state);
                listening = true;
            }
            start();
            for (int i = 0; i < 600 && !entered; ++i)
            {
                EngineHost.Frame();
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => entered |= m.State == state);
                    listening = true;
                }
            }
            Assert.True(entered);
        }

        /// <summary>
        /// Restarts the program (RestartManager) and runs it back to the main menu.
        /// </summary>
        protected void Restart()
        {
            RestartManager.Restart();
            for (int i = 0; i < 600 && !(GameSystem.IsInitialized && GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.MainMenu); ++i)
                EngineHost.Frame();
            Assert.True(GameSystem.IsInitialized && LoginModule.IsLoggedIn);
            serverData = GameSystem.FindModule<ServerDataModule>();
        }

        protected static void Wait(Func<bool> until, int frames = 60)
        {
            for (int i = 0; i < frames && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        protected int Money(MoneyType type)
        {
            return serverData.User.Money.ReadByKey(type).free;
        }

        /// <summary>
        /// The active popup of the type, or null.
        /// </summary>
        protected static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// A button's act, as the engine runs it for a click: an exception in it is logged and
        /// the frame goes on. (A blank prefab's tab bar holds no tabs, so a popup that shows its
        /// first tab last fails there, open and wired.)
        /// </summary>
        protected static void AsClick(Action act)
        {
            try
            {
                act();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        protected static void Click(Component popup, string button)
        {
            popup.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
}
