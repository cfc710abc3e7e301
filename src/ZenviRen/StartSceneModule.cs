using System.Collections;
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using ZenviRen.AssetBundle;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The start scene's flow, for the Start state and again for Reconnect: the asset bundles and
    /// tables, the server, the login, then the main menu. The servers are the setting at
    /// Resources/Data/ServerList; a reconnect logs in again to the server of the last login.
    /// </summary>
    public partial class StartSceneModule : Module
    {
        /// <summary>
        /// The server does not know the token kept on this device.
        /// </summary>
        public class UserTokenInvalid : MessageBase
        {
        }

        public class ServerInfo
        {
            public int Id;
            public string ServerName;
            public string GameServer;
        }

        const string SERVER_LIST_PATH = "Data/ServerList";
        const string INVALID_USER_TOKEN = "INVALID_USER_TOKEN";

        [Injection]
        LoginModule loginModule;

        Chore chore;
        ServerInfo selectedServer;

        public override void OnRegistered()
        {
            chore = Chore.Execute(StartChore());
        }

        public override void OnUnregistering()
        {
            chore.SafeCancel();
            chore = null;
        }

        IEnumerator StartChore()
        {
            var bundles = GameSystem.FindModule<AssetBundleModule>();
            if (bundles != null)
            {
                var waiting = GameSystem.FindModule<AssetBundleWaitingModule>();
                if (waiting != null)
                    yield return waiting.Show(true);
                yield return bundles.Initialize();
                yield return bundles.WaitDoneInitialize();
                if (waiting != null)
                    yield return waiting.Hide(null);
            }

            var address = loginModule.ServerAddress;
            if (address == null)
            {
                var servers = JsonConvert.DeserializeObject<List<ServerInfo>>(Resources.Load<TextAsset>(SERVER_LIST_PATH).text);
                selectedServer = servers[0];
                IEnumerator selection = null;
                SelectServer(servers, ref selection);
                if (selection != null)
                    yield return selection;
                address = selectedServer.GameServer;
            }

            LogicError error = null;
            loginModule.Login(address, e => error = e);
            while (!LoginModule.IsLoggedIn && error == null)
                yield return null;

            if (error != null)
            {
                // A connection failure reaches NoticeBoardModule as ConnectionErrorOccur.
                Debug.LogWarning("Login failed: " + error.msg);
                if (error.msg == INVALID_USER_TOKEN)
                    new UserTokenInvalid().Dispatch();
                yield break;
            }

            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        /// <summary>
        /// Offers the servers to choose from and sets selectedServer (StartSceneModule.ServerList.cs);
        /// without it the first server is used.
        /// </summary>
        partial void SelectServer(List<ServerInfo> servers, ref IEnumerator selection);
    }
}
