/*
 * Shows a queue position and an estimated wait as two-digit hours and minutes. The values come in
 * through Initialize, UpdateWaiting or an UpdateMessage, and all three use the same formatting. A
 * CloseMessage closes the popup.
 */
using ZenviRen.UI;
using Melvezo;
using ZenviRen.Localization;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class WaitingLinePopup : BasePopup
    {
        [SceneObject("./Text_PositionInQueue")] Text positionInQueueText;
        [SceneObject("./Text_EstimatedTimeMinute")] Text remainMinuteText;
        [SceneObject("./Text_EstimatedTimeHour")] Text remainHourText;

        protected override void Awake()
        {
            base.Awake();
        }

        public void Initialize(int clients, int remainSecs)
        {
            UpdateWaiting(clients, remainSecs);
        }

        public void UpdateWaiting(int clients, int remainSecs)
        {
            FontManager.CheckDefaultFont(positionInQueueText).text = clients.ToString();

            // Seconds are dropped: 3725 gives h = 1 and m = 125 / 60 = 2.
            int h = remainSecs / 3600;
            int m = remainSecs % 3600 / 60;
            // A wait under one minute shows 00:01, not 00:00.
            if (h == 0 && m == 0)
            {
                m = 1;
            }

            // The "00" format pads to two digits; 100 hours or more shows three.
            FontManager.CheckDefaultFont(remainHourText).text = h.ToString("00");
            FontManager.CheckDefaultFont(remainMinuteText).text = m.ToString("00");
        }

        /// <summary>
        /// Copies the message fields into the same path that direct callers use.
        /// </summary>
        [Handler]
        void OnHandler(UpdateMessage message)
        {
            UpdateWaiting(message.Clients, message.RemainSecs);
        }

        [Handler]
        void OnHandler(CloseMessage message)
        {
            Close();
        }

        public class UpdateMessage : MessageBase
        {
            public int Clients;
            public int RemainSecs;
        }

        public class CloseMessage : MessageBase
        {
        }
    }
}
