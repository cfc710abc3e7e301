using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;

namespace Program.Tests.Arena
{
    /// <summary>
    /// The program started from the example's start scene and at the main menu, with its user on
    /// the in-process server; messages seen by type.
    /// </summary>
    public abstract class ArenaTestBase : IDisposable
    {
        static int userCount;

        protected readonly ServerDataModule serverData;
        protected readonly GameServer server;
        protected readonly ServerUser user;

        protected ArenaTestBase()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            SwitchAndWait(() => Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null), MVStateModule.State.MainMenu);

            serverData = GameSystem.FindModule<ServerDataModule>();
            server = GameServer.Find(GameSystem.FindModule<LoginModule>().ServerAddress);
            user = server.Users.Single(u => u.Id == serverData.UserId);

            // New users are all "Guest"; rankings tell their players by name. The client hears of
            // the name with the next reply that brings the user's data (the test tools' record
            // clear).
            var account = user.Document.Read("account", "");
            account["name"] = "Me_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            user.Document.Write("account", "", account);
            new RankingManagerModule.ClearRecordCall().Dispatch();
            Wait(() => serverData.UserName == (string)account["name"]);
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
        /// The battle scene as it holds the menu: the list's banners by mode under its content.
        /// </summary>
        protected static void LayOutBattleScene()
        {
            EngineHost.RegisterScene("BattleScene", () =>
            {
                var menu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/BattleContentsSelect"));
                menu.name = "BattleContentsSelect";
                foreach (var banner in new[] { "SpecialMission", "AIPractice", "Challenge", "RandomPVP", "AdvancedArena", "RankPVP" })
                    menu.transform.Find("Content/" + banner);
                // The banners' parts, awake with the scene.
                menu.GetComponent<ZenviRen.UI.Battle.BattleContentsSelect>();
                menu.transform.Find("RankPVP").GetComponent<ZenviRen.UI.Battle.RankPVPButton>();
                menu.transform.Find("AdvancedArena").GetComponent(typeof(ZenviRen.UI.Battle.RankPVPButton).Assembly.GetType("ZenviRen.UI.Battle.ArenaButton", true));
            });
        }

        /// <summary>
        /// The menu's part as the scene holds it, awake from now on.
        /// </summary>
        protected static T Part<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        protected static void Wait(Func<bool> until)
        {
            for (int i = 0; i < 30 && !until(); ++i)
                EngineHost.Frame();
            Assert.True(until());
        }

        /// <summary>
        /// Every message of the type from now on.
        /// </summary>
        protected static List<T> Listen<T>() where T : MessageBase
        {
            var seen = new List<T>();
            GameSystem.Dispatcher.RegisterHandler<T>(m => seen.Add(m));
            return seen;
        }

        protected ServerUser CreateOtherUser()
        {
            return server.CreateUser("Rival" + (++userCount) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6));
        }

        protected static string NameOf(ServerUser other)
        {
            return (string)other.Document.Read("account", "")["name"];
        }

        /// <summary>
        /// A user's record of a ranking's season on the server ("labArena:n", "rankingArena:n").
        /// </summary>
        protected static void WriteSeasonRecord(ServerUser owner, string seasonKey, string tier, int score, int win)
        {
            owner.Document.Write("seasonRecord", seasonKey, new JObject
            {
                ["rankingName"] = seasonKey,
                ["tier"] = tier,
                ["tierScore"] = score,
                ["lastWin"] = false,
                ["win"] = win,
                ["lose"] = 0,
            });
        }
    }
}
