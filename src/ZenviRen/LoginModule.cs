using System;
using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// Logs the device's user in to the game server. The user's token is kept in PlayerPrefs.
    /// Without one, a new device (its first-run tutorial not FINISHED) plays that tutorial
    /// (JoinBattleLineModule) as a player not yet registered, who makes the user in the
    /// Registration state; otherwise a guest user is made at once. A login hands the user's
    /// document to ServerDataModule, then sends LoginSuccessMessage.
    /// </summary>
    public class LoginModule : Module
    {
        public class LoginSuccessMessage : MessageBase
        {
        }

        const string USER_TOKEN_KEY = "UserToken";
        const string NEW_USER_NAME = "Guest";
        const string TUTORIAL_PROGRESS_KEY = "TutorialProgress";

        [Injection]
        RPCModule rpc;
        [Injection]
        ServerDataModule serverData;

        public static bool IsLoggedIn { get; private set; }

        /// <summary>
        /// The server of the last login.
        /// </summary>
        public string ServerAddress { get; private set; }

        /// <summary>
        /// Opens a new session with the server at the address and logs in. onFailed gets the
        /// refusal (INVALID_USER_TOKEN for a token the server does not know) or the connection's
        /// failure, which also goes out as ConnectionErrorOccur.
        /// </summary>
        public void Login(string address, Action<LogicError> onFailed)
        {
            IsLoggedIn = false;
            ServerAddress = address;
            rpc.Connect(address);

            var token = PlayerPrefs.GetString(USER_TOKEN_KEY, string.Empty);
            if (!string.IsNullOrEmpty(token))
                LoginSession(token, onFailed);
            else if (PlayerPrefs.GetInt(TUTORIAL_PROGRESS_KEY) != (int)JoinBattleLineModule.TutorialProgress.FINISHED)
                GameSystem.RegisterModule(new JoinBattleLineModule());
            else
                NewUser(NEW_USER_NAME + Guid.NewGuid().ToString("N").Substring(0, 8), onFailed);
        }

        /// <summary>
        /// Makes a new user with the name on the server of the session, keeps its token and logs
        /// it in.
        /// </summary>
        public void NewUser(string name, Action<LogicError> onFailed)
        {
            rpc.Anonymous.NewUserAsync(name, ret =>
            {
                PlayerPrefs.SetString(USER_TOKEN_KEY, ret.token);
                PlayerPrefs.Save();
                LoginSession(ret.token, onFailed);
            }, onFailed);
        }

        /// <summary>
        /// Ends the session; the server data are dropped with it.
        /// </summary>
        public void Logout()
        {
            IsLoggedIn = false;
            serverData.Logout();
            rpc.Disconnect();
        }

        void LoginSession(string token, Action<LogicError> onFailed)
        {
            rpc.Anonymous.LoginSessionAsync(token, ret =>
            {
                serverData.Login(ret.userId, ret.resyncList);
                IsLoggedIn = true;
                new LoginSuccessMessage().Dispatch();
                new UnlockMessage.InitCall().Dispatch();
            }, onFailed);
        }
    }
}
