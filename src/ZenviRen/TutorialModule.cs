using Melvezo;
using SELRINOR.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    /// <summary>
    /// The tutorial: its guides (Data/TutorialData) are played in their order, each on its scene.
    /// The next guide starts when its scene has loaded (CheckCall) and shows its steps one at a
    /// time on the tutorial canvas; each ProgressCall ends a step. The number of guides finished
    /// is kept on the server (the account's tutorialProgress); SkipAllCall finishes them all. While
    /// a guide runs the back key is held; until the first, the main menu's, is finished the
    /// attendance popup and the event banner wait.
    /// </summary>
    public class TutorialModule : Module
    {
        /// <summary>
        /// A scene finished loading: the guide that starts on it, if any, starts.
        /// </summary>
        public class CheckCall : MessageBase { }

        /// <summary>
        /// A mail reward popup opened: a guide step waiting for it goes on.
        /// </summary>
        public class MailRewardOpenCall : MessageBase { }

        /// <summary>
        /// The running guide goes to its next step.
        /// </summary>
        public class ProgressCall : MessageBase { }

        public class SkipAllCall : MessageBase { }

        public class DebugClearCall : MessageBase
        {
            public string Key;
        }

        public class DebugResetCall : MessageBase
        {
            public string Key;
        }

        public class DebugClearAllCall : MessageBase { }
        public class DebugResetAllCall : MessageBase { }
        public class DebugShopResetCall : MessageBase { }

        public class DebugButtonCall : MessageBase
        {
            public bool IsOpen;
        }

        const string TUTORIAL_CANVAS_NAME = "UITutorialCanvas";

        [Injection]
        ServerDataModule serverData;
        [Injection]
        RPCModule rpc;

        GameObject tutorialCanvas;
        TutorialBehaviour behaviour;
        int progress;
        Repositories.TutorialDataRepository.TutorialData playing;
        int step;

        /// <summary>
        /// A guide is running.
        /// </summary>
        public bool IsPlaying
        {
            get { return playing != null; }
        }

        /// <summary>
        /// The attendance popup and the event banner wait for the main menu's guide.
        /// </summary>
        public bool AttendanceCheckEnabled
        {
            get { return !IsPlaying && IsCleared(0); }
        }

        public override void OnRegistered()
        {
            tutorialCanvas = GameObject.Find(TUTORIAL_CANVAS_NAME);
            // Registered from the test menu, after the login.
            if (serverData.User != null)
                progress = serverData.User.Account.TryRead().tutorialProgress;
        }

        [Handler]
        void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            progress = serverData.User.Account.TryRead().tutorialProgress;
        }

        /// <summary>
        /// The guide at the index (of the tutorial table) is finished.
        /// </summary>
        public bool IsCleared(int index)
        {
            return index < progress || index >= TutorialDataRepository.Count;
        }

        /// <summary>
        /// The back key is held while a guide runs.
        /// </summary>
        public bool HideBackButton()
        {
            return IsPlaying;
        }

        /// <summary>
        /// The tutorial canvas was made again after a reconnect.
        /// </summary>
        public void Reconnect(GameObject canvas)
        {
            tutorialCanvas = canvas;
            behaviour = null;
            playing = null;
        }

        [Handler]
        void OnHandle(CheckCall msg)
        {
            var tutorial = TutorialDataRepository.Get(progress);
            if (IsPlaying || tutorial == null || tutorial.Key != SceneManager.GetActiveScene().name)
                return;

            if (tutorialCanvas == null)
                tutorialCanvas = GameObject.Find(TUTORIAL_CANVAS_NAME);
            behaviour = tutorialCanvas.GetComponentInChildren<TutorialBehaviour>(true);
            playing = tutorial;
            step = 0;
            ShowStep();
        }

        [Handler]
        void OnHandle(ProgressCall msg)
        {
            if (!IsPlaying)
                return;

            if (++step < playing.Steps.Count)
            {
                ShowStep();
                return;
            }
            Stop();
            SaveProgress(progress + 1);
        }

        /// <summary>
        /// What is lit up takes the click that ends the step; with nothing lit, any click does.
        /// </summary>
        void ShowStep()
        {
            var data = playing.Steps[step];
            behaviour.ResetObjects();
            behaviour.Highlight(data.Target, null, null);
            if (!string.IsNullOrEmpty(data.Message))
                behaviour.ShowMessage(LocalizationDataRepository.TranslateText(data.Message), data.MessageY, data.Background);
            behaviour.WaitForClick(false);
        }

        void Stop()
        {
            if (IsPlaying)
                behaviour.ResetObjects();
            playing = null;
        }

        void SaveProgress(int value)
        {
            progress = value;
            rpc.Account.SetTutorialProgressAsync(value, ret => { }, error => Trace.Error("Account.SetTutorialProgressAsync is Failed:" + error.msg));
        }

        [Handler]
        void OnHandle(SkipAllCall msg)
        {
            Stop();
            SaveProgress(TutorialDataRepository.Count);
        }

        [Handler]
        void OnHandle(MailRewardOpenCall msg)
        {
            if (IsPlaying)
                new ProgressCall().Dispatch();
        }

        /// <summary>
        /// The guide and those before it are finished.
        /// </summary>
        [Handler]
        void OnHandle(DebugClearCall msg)
        {
            Stop();
            SaveProgress(Mathf.Max(progress, TutorialDataRepository.IndexOf(msg.Key) + 1));
        }

        /// <summary>
        /// The guide and those after it are to play again.
        /// </summary>
        [Handler]
        void OnHandle(DebugResetCall msg)
        {
            Stop();
            SaveProgress(Mathf.Min(progress, TutorialDataRepository.IndexOf(msg.Key)));
        }

        [Handler]
        void OnHandle(DebugClearAllCall msg)
        {
            OnHandle(new SkipAllCall());
        }

        [Handler]
        void OnHandle(DebugResetAllCall msg)
        {
            Stop();
            SaveProgress(0);
        }
    }
}
