using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI.Modal;

namespace ZenviRen
{
    /// <summary>
    /// Tells the player once of each goal reached (a mission done, a reward to take), with a
    /// button that leads to where it is taken. A goal already told of stays quiet until its key is
    /// deleted; goals reached while an alert shows wait for the next main menu.
    /// </summary>
    public class AlertGoalModule : Module
    {
        public class ClearGoal : MessageBase
        {
            public string Name;
            public string Comment;
            public MVStateModule.State Move;
        }

        /// <summary>
        /// The goal may be told of again.
        /// </summary>
        public class DeleteKeyCall : MessageBase
        {
            public string Name;
        }

        /// <summary>
        /// Shows a goal that waits.
        /// </summary>
        public class InitCall : MessageBase
        {
        }

        const string KEY_PREFIX = "AlertGoal_";

        [Injection]
        PlayerPrefsModule playerPrefsModule;

        readonly Queue<ClearGoalData> waiting = new Queue<ClearGoalData>();

        [Handler]
        void OnHandle(ClearGoal msg)
        {
            var key = KEY_PREFIX + msg.Name;
            if (playerPrefsModule.GetBool(key))
                return;

            playerPrefsModule.SetBoolWithoutSave(key, true);
            playerPrefsModule.Save();

            waiting.Enqueue(new ClearGoalData { Comment = msg.Comment, Move = msg.Move });
            ShowNext();
        }

        [Handler]
        void OnHandle(DeleteKeyCall msg)
        {
            playerPrefsModule.DeleteAll(key => key == KEY_PREFIX + msg.Name);
        }

        [Handler]
        void OnHandle(InitCall msg)
        {
            ShowNext();
        }

        void ShowNext()
        {
            if (waiting.Count == 0 || AlertGoalPopup.IsShow)
                return;

            new ModalModule.OpenAlertGoalPopup { ClearGoalData = waiting.Dequeue() }.Dispatch();
        }
    }
}
