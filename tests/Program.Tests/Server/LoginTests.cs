using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine.InProcess;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.Connect;
using ZenviRen.Protocol;
using Connection = SilvervineServerEngine.Connection;
using KickReason = SilvervineServerEngine.KickReason;

namespace Program.Tests.Server
{
    /// <summary>
    /// The start scene's module logs the device's user in to the in-process server through
    /// the whole-run modules, which keep the user's server data in step with every reply; a kick
    /// reaches the program, and the start module, run again as the Reconnect state runs it, gets
    /// the user back.
    /// </summary>
    public class LoginTests : IDisposable
    {
        readonly RPCModule rpc = new RPCModule();
        readonly ServerDataModule serverData = new ServerDataModule();
        readonly LoginModule login = new LoginModule();
        readonly List<string> messages = new List<string>();
        StartSceneModule start;

        public LoginTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            // A device past the first-run tutorial.
            PlayerPrefs.SetInt("TutorialProgress", (int)JoinBattleLineModule.TutorialProgress.FINISHED);
            GameSystem.Initialize();
            // As the bootstrap registers them.
            GameSystem.RegisterModule(rpc);
            GameSystem.RegisterModule(serverData);
            GameSystem.RegisterModule(login);
            var dispatcher = GameSystem.Dispatcher;
            dispatcher.RegisterHandler<LoginModule.LoginSuccessMessage>(m => messages.Add("LoginSuccess"));
            dispatcher.RegisterHandler<StartSceneModule.UserTokenInvalid>(m => messages.Add("UserTokenInvalid"));
            dispatcher.RegisterHandler<MVStateModule.SwitchToState>(m => messages.Add("SwitchTo" + m.State));
            dispatcher.RegisterHandler<ConnectionErrorOccur>(m => messages.Add(m.ErrorCode + ":" + m.Code));
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        void Pump(Func<bool> until)
        {
            for (int i = 0; i < 20 && !until(); ++i)
                GameSystem.Update();
            Assert.True(until());
        }

        /// <summary>
        /// The start state's module, from its registration to where it leads.
        /// </summary>
        void RunStart()
        {
            if (start != null)
                GameSystem.UnregisterModule(start);
            start = new StartSceneModule();
            messages.Clear();
            GameSystem.RegisterModule(start);
            Pump(() => messages.Contains("SwitchToMainMenu") || messages.Contains("UserTokenInvalid"));
        }

        ServerUser FindServerUser()
        {
            return GameServer.Find(login.ServerAddress).Users.Single(user => user.Id == serverData.UserId);
        }

        [Fact]
        public void TheStartLogsTheUserInAndItsDataFollowTheServer()
        {
            RunStart();

            // No token was kept: a new user was made on the configured server, and its token is
            // kept now.
            Assert.Equal(new[] { "LoginSuccess", "SwitchToMainMenu" }, messages);
            Assert.Equal("localhost", login.ServerAddress);
            var user = FindServerUser();
            Assert.Equal(user.Token, PlayerPrefs.GetString("UserToken"));
            Assert.StartsWith("Guest", serverData.UserName);
            Assert.Equal(1, serverData.User.LevelAndExp.TryRead().level);
            Assert.Equal(1000, serverData.User.Money.ReadByKey(MoneyType.Gold).free);
            Assert.Equal(user.Document.ReadAll("card").Select(row => (string)row["cardName"]).OrderBy(name => name),
                serverData.User.Card.ReadAll().Select(row => row.cardName.RawValue).OrderBy(name => name));

            // A reply's patch is in the user's data, and announced, before the call's callback runs.
            var seen = new List<string>();
            GameSystem.Dispatcher.RegisterHandler<ServerDataModule.TableUpdated>(m => seen.Add("story updated"), "update_story");
            Story_Start.Ret started = null;
            rpc.Story.StartAsync("Campaign", "3", 0, ret =>
            {
                seen.Add("callback: " + serverData.User.Story.ReadByKey("Campaign").lastPlayed);
                started = ret;
            }, e => Assert.Fail(e.msg));
            Pump(() => started != null);
            Assert.Equal(new[] { "story updated", "callback: 3" }, seen);

            // The kept token logs the same user in again.
            login.Logout();
            Assert.Null(serverData.User);
            int userCount = GameServer.Find("localhost").Users.Count();
            RunStart();
            Assert.Equal(new[] { "LoginSuccess", "SwitchToMainMenu" }, messages);
            Assert.Equal(userCount, GameServer.Find("localhost").Users.Count());
            Assert.Equal(user.Id, serverData.UserId);
            Assert.Equal("3", serverData.User.Story.ReadByKey("Campaign").lastPlayed);
        }

        [Fact]
        public void ATokenTheServerDoesNotKnowStopsTheStart()
        {
            PlayerPrefs.SetString("UserToken", "unknown");

            RunStart();

            Assert.Equal(new[] { "UserTokenInvalid" }, messages);
            Assert.False(LoginModule.IsLoggedIn);
            Assert.Null(serverData.User);
        }

        [Fact]
        public void AKickReachesTheProgramAndTheReconnectTakesTheUserBack()
        {
            RunStart();
            var user = FindServerUser();

            LogicError waiting = null;
            rpc.Story.StartAIPracticeAsync(0, ret => Assert.Fail("answered after the kick"), e => waiting = e);
            GameServer.Find(login.ServerAddress).Kick(user, KickReason.ServerShutdown);
            Pump(() => waiting != null);

            Assert.Equal("KickedByServer", waiting.msg);
            Assert.Equal(new[] { "LoginSuccess", "SwitchToMainMenu", ConnectionError.KickedByServer + ":" + (int)KickReason.ServerShutdown }, messages);
            Assert.Equal(Connection.State.Closed, rpc.State);

            RunStart();
            Assert.Equal(new[] { "LoginSuccess", "SwitchToMainMenu" }, messages);
            Assert.Equal(user.Id, serverData.UserId);
            Assert.Equal(Connection.State.Engage, rpc.State);
        }
    }
}
