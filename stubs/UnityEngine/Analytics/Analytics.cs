// Stand-in for Unity Analytics (UnityEngine.Analytics): a plain service that accepts events and sends
// nothing anywhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum Gender
    {
        Male = 0,
        Female = 1,
        Unknown = 2,
    }

    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7,
    }

    /// <summary>
    /// Every call returns Ok here, whereas Unity's can report results such as NotInitialized or
    /// AnalyticsDisabled.
    /// </summary>
    public static class Analytics
    {
        public static AnalyticsResult SetUserId(string userId) { return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }
        public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName) { return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, Vector3 position) { return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
    }
}
