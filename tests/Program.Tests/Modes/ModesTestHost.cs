using System;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Modes
{
    /// <summary>
    /// The program started from its start scene and run up to the main menu, with the server's
    /// record of its user.
    /// </summary>
    public class ModesTestHost : IDisposable
    {
        public readonly RPCModule Rpc;
        public readonly ServerDataModule ServerData;
        public readonly ServerUser User;

        public ModesTestHost()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            bool atMainMenu = false;
            bool listening = false;
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            for (int i = 0; i < 600 && !atMainMenu; ++i)
            {
                EngineHost.Frame();
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => atMainMenu |= m.State == MVStateModule.State.MainMenu);
                    listening = true;
                }
            }
            Assert.True(atMainMenu);

            Rpc = GameSystem.FindModule<RPCModule>();
            ServerData = GameSystem.FindModule<ServerDataModule>();
            var login = GameSystem.FindModule<LoginModule>();
            User = GameServer.Find(login.ServerAddress).Users.Single(u => u.Id == ServerData.UserId);
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        public void Wait(Func<bool> until, int frames = 30)
        {
            for (int i = 0; i < frames && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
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
    }
}
