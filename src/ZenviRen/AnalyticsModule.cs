using UnityEngine;
using UnityEngine.Analytics;

namespace ZenviRen
{
    /// <summary>
    /// 애널리틱스 모듈
    /// </summary>
    public class AnalyticsModule : Melvezo.Module
    {
        /// <summary>
        /// 생성자
        /// </summary>
        public AnalyticsModule()
        {
        }

        /// <summary>
        /// 모듈 등록시 초기 동작
        /// </summary>
        public override void OnRegistered()
        {
            // Events from this device are grouped under its hardware identifier as the user id.
            Analytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
            Analytics.SetUserGender(Gender.Unknown);
        }

        /// <summary>
        /// 전송되지 않은 이벤트 강제 전송
        /// </summary>
        public void Flush()
        {
            // Sends queued events now rather than waiting for the service's own batching.
            Analytics.FlushEvents();
        }

        #region Event

        /// <summary>
        /// 이벤트
        /// </summary>
        public class Event : Melvezo.MessageBase
        {
            public string Name;
            /// <summary>
            /// Initialised here so a sender that adds no parameters still passes an empty
            /// dictionary, not null.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, object> Params = new System.Collections.Generic.Dictionary<string, object>();
        }

        /// <summary>
        /// 이벤트 처리
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void Handler(Event msg)
        {
            Analytics.CustomEvent(msg.Name, msg.Params);
        }

        /// <summary>
        /// 위치 이벤트
        /// </summary>
        public class PositionEvent : Melvezo.MessageBase
        {
            public string Name;
            public Vector3 Position;
        }

        /// <summary>
        /// 이벤트 처리
        /// </summary>
        /// <param name="msg"></param>
        [Melvezo.Handler]
        void Handler(PositionEvent msg)
        {
            // The Vector3 overload attaches the world position to the named event instead of a
            // parameter dictionary.
            Analytics.CustomEvent(msg.Name, msg.Position);
        }

        #endregion
    }
}
