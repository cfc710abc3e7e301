using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Story
{
    /// <summary>
    /// The program started from its start scene and run to the main menu, with the states it
    /// entered and the server's record of its user.
    /// </summary>
    public class StoryTestHost : IDisposable
    {
        public readonly List<MVStateModule.State> Entered = new List<MVStateModule.State>();
        public readonly GameServer Server;
        public readonly ServerUser User;

        public StoryTestHost()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            bool listening = false;
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            for (int i = 0; i < 600 && !Entered.Contains(MVStateModule.State.MainMenu); ++i)
            {
                EngineHost.Frame();
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => Entered.Add(m.State));
                    listening = true;
                }
            }
            Assert.Contains(MVStateModule.State.MainMenu, Entered);
            Server = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);
            User = Server.Users.Single(u => u.Id == GameSystem.FindModule<ServerDataModule>().UserId);
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        public void Wait(Func<bool> until, int frames = 300)
        {
            for (int i = 0; i < frames && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        public void WaitForState(MVStateModule.State state)
        {
            int count = Entered.Count;
            Wait(() => Entered.Skip(count).Contains(state));
        }

        /// <summary>
        /// Runs a call of the client's RPCModule to its reply and returns the reply.
        /// </summary>
        public T Call<T>(Action<RPCModule, Action<T>, Action<ZenviRen.Protocol.LogicError>> call) where T : class
        {
            T reply = null;
            string error = null;
            call(GameSystem.FindModule<RPCModule>(), r => reply = r, e => error = e.msg);
            Wait(() => reply != null || error != null);
            Assert.Null(error);
            return reply;
        }
    }
}
