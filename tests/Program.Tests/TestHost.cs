using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxmeZa;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZenviRen;
using ZenviRen.UI.MainMenu;

namespace Program.Tests
{
    /// <summary>
    /// The program started from the example's start scene and run to the main menu, with the
    /// states it entered and the server's record of its logged-in user.
    /// </summary>
    public class TestHost : IDisposable
    {
        static int userCount;

        public readonly List<MVStateModule.State> Entered = new List<MVStateModule.State>();
        public readonly GameServer Server;
        public readonly ServerUser User;
        public ServerDataModule ServerData;
        public RPCModule Rpc;

        public TestHost() : this(true)
        {
        }

        /// <summary>
        /// A new user's tutorial starts at the main menu; with skipTutorial the user skips it as
        /// soon as logged in, as the program's skip does (TutorialModule.SkipAllCall).
        /// </summary>
        public TestHost(bool skipTutorial)
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            LayOut();
            bool listening = false;
            LoadStartScene();
            for (int i = 0; i < 600 && !Entered.Contains(MVStateModule.State.MainMenu); ++i)
            {
                EngineHost.Frame();
                // The bootstrap has run: the Start state is entered on the next frame.
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => Entered.Add(m.State));
                    listening = true;
                }
                if (skipTutorial && listening && GameSystem.FindModule<ServerDataModule>().User != null)
                {
                    new TutorialModule.SkipAllCall().Dispatch();
                    skipTutorial = false;
                }
            }
            Assert.Contains(MVStateModule.State.MainMenu, Entered);

            Rpc = GameSystem.FindModule<RPCModule>();
            ServerData = GameSystem.FindModule<ServerDataModule>();
            Server = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);
            User = Server.Users.Single(u => u.Id == ServerData.UserId);
        }

        /// <summary>
        /// Loads the example's start scene on a device that has finished the first-run tutorial
        /// (JoinBattleLineModule's saved progress), so the start makes a user at once.
        /// </summary>
        public static void LoadStartScene()
        {
            PlayerPrefs.SetInt("TutorialProgress", (int)JoinBattleLineModule.TutorialProgress.FINISHED);
            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
        }

        /// <summary>
        /// Lays out, before the program starts, what the test's screens read of their authored
        /// scenes (none here).
        /// </summary>
        protected virtual void LayOut()
        {
        }

        /// <summary>
        /// The main UI's bottom menu holds its buttons, one of each kind, as its scene does.
        /// </summary>
        protected static void LayOutBottomMenu()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "MainUI")
                    return;
                foreach (ButtonType type in Enum.GetValues(typeof(ButtonType)))
                {
                    var button = GameObject.Find("MainUILayoutCanvas/BottomMainMenu/Normal/" + type);
                    button.SetActive(false);
                    typeof(GNBButtonView).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(button.AddComponent<GNBButtonView>(), type);
                    button.SetActive(true);
                }
            };
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        public void Wait(Func<bool> until, int frames = 600)
        {
            RunUntil(until, frames);
        }

        /// <summary>
        /// Runs frames until done, at most maxFrames.
        /// </summary>
        public static void RunUntil(Func<bool> done, int maxFrames = 300)
        {
            for (int i = 0; i < maxFrames && !done(); ++i)
                EngineHost.Frame();
            Assert.True(done(), "not reached in " + maxFrames + " frames");
        }

        /// <summary>
        /// Runs frames until the state is entered.
        /// </summary>
        public void SwitchAndWait(Action start, MVStateModule.State state)
        {
            int count = Entered.Count;
            start();
            Wait(() => Entered.Skip(count).Contains(state));
        }

        /// <summary>
        /// Restarts the program (RestartManager) and runs it back to the main menu.
        /// </summary>
        public void Restart()
        {
            RestartManager.Restart();
            RunToMainMenu();
        }

        /// <summary>
        /// Runs the restarted program back to the main menu.
        /// </summary>
        public void RunToMainMenu()
        {
            for (int i = 0; i < 600 && !(GameSystem.IsInitialized && GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.MainMenu); ++i)
                EngineHost.Frame();
            Assert.True(GameSystem.IsInitialized && LoginModule.IsLoggedIn);
            Rpc = GameSystem.FindModule<RPCModule>();
            ServerData = GameSystem.FindModule<ServerDataModule>();
        }

        /// <summary>
        /// The server's answer to a call: null on success, else its error.
        /// </summary>
        public string Call(Action<Action, Action<string>> call)
        {
            string result = null;
            bool done = false;
            call(() => done = true, error => { result = error; done = true; });
            Wait(() => done);
            return result;
        }

        /// <summary>
        /// Runs a call of the client's RPCModule to its reply and returns the reply.
        /// </summary>
        public T Call<T>(Action<RPCModule, Action<T>, Action<ZenviRen.Protocol.LogicError>> call) where T : class
        {
            T reply = null;
            string error = null;
            call(Rpc, r => reply = r, e => error = e.msg);
            Wait(() => reply != null || error != null);
            Assert.Null(error);
            return reply;
        }

        /// <summary>
        /// Another player on the server, with a name of its own.
        /// </summary>
        public ServerUser CreateOtherUser()
        {
            return Server.CreateUser("Player" + (++userCount) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6));
        }

        /// <summary>
        /// Gives the program's user a name of the test's own (new users are "Guest" and a suffix); the
        /// client hears of it with its next reply.
        /// </summary>
        public string RenameUser()
        {
            var name = "Me_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var account = User.Document.Read("account", "");
            account["name"] = name;
            User.Document.Write("account", "", account);
            return name;
        }

        public static string NameOf(ServerUser other)
        {
            return (string)other.Document.Read("account", "")["name"];
        }

        /// <summary>
        /// The active object of the type, or null.
        /// </summary>
        public static T Shown<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// The new day's login opens the attendance popup over the main menu; the player closes it.
        /// </summary>
        public void CloseAttendancePopup()
        {
            Wait(() => Shown<ZenviRen.UI.AttendanceCheckPopup_new>() != null);
            Click(Shown<ZenviRen.UI.AttendanceCheckPopup_new>(), "Button_Close");
            Wait(() => Shown<ZenviRen.UI.AttendanceCheckPopup_new>() == null);
        }

        public static void Click(Component popup, string button)
        {
            popup.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>
        /// A scroll list as its prefab holds it: a viewport, and under it the content with the
        /// layout group that places the rows.
        /// </summary>
        internal static void LayOutScrollList<TLayout>(ZenviRen.UI.MVScrollRect scroll) where TLayout : UnityEngine.UI.LayoutGroup
        {
            var viewport = new GameObject("Viewport", typeof(RectTransform));
            viewport.transform.SetParent(scroll.transform);
            scroll.viewport = (RectTransform)viewport.transform;
            var content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(viewport.transform);
            scroll.content = (RectTransform)content.transform;
            typeof(ZenviRen.UI.MVScrollRect).GetField("contentLayoutGroup", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(scroll, content.AddComponent<TLayout>());
        }
    }
}
