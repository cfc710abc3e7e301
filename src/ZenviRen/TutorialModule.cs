using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    /// <summary>
    /// The guides that show a screen to the player step by step on the tutorial canvas. A guide
    /// runs once: cleared guides are kept in PlayerPrefs ("Tutorial_" + key), and SkipAllCall
    /// clears them all. While a guide runs, the back key is held and the attendance popup waits.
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

        internal const string CLEARED_KEY_PREFIX = "Tutorial_";
        internal const string SKIP_ALL_KEY = "TutorialSkipAll";
        const string TUTORIAL_CANVAS_NAME = "UITutorialCanvas";

        GameObject tutorialCanvas;
        string playingKey;

        /// <summary>
        /// A guide is running.
        /// </summary>
        public bool IsPlaying
        {
            get { return playingKey != null; }
        }

        /// <summary>
        /// The attendance popup and the event banner wait until no guide runs.
        /// </summary>
        public bool AttendanceCheckEnabled
        {
            get { return !IsPlaying; }
        }

        public override void OnRegistered()
        {
            tutorialCanvas = GameObject.Find(TUTORIAL_CANVAS_NAME);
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
            playingKey = null;
        }

        [Handler]
        void OnHandle(SkipAllCall msg)
        {
            PlayerPrefs.SetInt(SKIP_ALL_KEY, 1);
            PlayerPrefs.Save();
            playingKey = null;
        }

        [Handler]
        void OnHandle(MailRewardOpenCall msg)
        {
            if (IsPlaying)
                new ProgressCall().Dispatch();
        }

        [Handler]
        void OnHandle(DebugClearCall msg)
        {
            PlayerPrefs.SetInt(CLEARED_KEY_PREFIX + msg.Key, 1);
            PlayerPrefs.Save();
            if (playingKey == msg.Key)
                playingKey = null;
        }

        [Handler]
        void OnHandle(DebugResetCall msg)
        {
            PlayerPrefs.DeleteKey(CLEARED_KEY_PREFIX + msg.Key);
            PlayerPrefs.DeleteKey(SKIP_ALL_KEY);
            PlayerPrefs.Save();
        }

        [Handler]
        void OnHandle(DebugClearAllCall msg)
        {
            OnHandle(new SkipAllCall());
        }

        [Handler]
        void OnHandle(DebugResetAllCall msg)
        {
            PlayerPrefs.DeleteKey(SKIP_ALL_KEY);
            PlayerPrefs.Save();
            playingKey = null;
        }
    }
}
