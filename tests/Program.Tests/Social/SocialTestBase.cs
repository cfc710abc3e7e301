using System;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Social
{
    /// <summary>
    /// The program started from the example's start scene and at the main menu, with the
    /// logged-in user on the in-process server and messages seen by type.
    /// </summary>
    public abstract class SocialTestBase : IDisposable
    {
        static int userCount;

        protected ServerDataModule serverData;
        protected GameServer server;
        protected ServerUser user;

        protected SocialTestBase()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            SwitchAndWait(() => Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null), MVStateModule.State.MainMenu);

            serverData = GameSystem.FindModule<ServerDataModule>();
            server = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);
            user = server.Users.Single(u => u.Id == serverData.UserId);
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

        protected static void Wait(Func<bool> until)
        {
            for (int i = 0; i < 30 && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        /// <summary>
        /// Another player on the server, with a name of its own.
        /// </summary>
        protected ServerUser CreateOtherUser()
        {
            var other = server.CreateUser("Player" + (++userCount) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6));
            return other;
        }

        /// <summary>
        /// Gives the program's user a name no other user has (new users are all "Guest"); the
        /// client hears of it with its next reply.
        /// </summary>
        protected string RenameUser()
        {
            var name = "Me_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var account = user.Document.Read("account", "");
            account["name"] = name;
            user.Document.Write("account", "", account);
            return name;
        }

        protected static string NameOf(ServerUser other)
        {
            return (string)other.Document.Read("account", "")["name"];
        }
    }
}
