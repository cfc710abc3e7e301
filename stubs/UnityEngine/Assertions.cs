// Stand-in for Unity's UnityEngine.Assertions.Assert: as in a player built without assertions, the calls are compiled away.
using System.Diagnostics;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Failures only log an error here, while Unity's Assert throws an AssertionException when
        /// Assert.raiseExceptions is set.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public static void IsFalse(bool condition)
        {
            if (condition)
                Debug.LogError("Assertion failure. Value was True");
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNotNull<T>(T value) where T : class
        {
            if (value is Object o ? o == null : value == null)
                Debug.LogError("Assertion failure. Value was Null");
        }

        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            if (value is Object o ? o == null : value == null)
                Debug.LogError("Assertion failure. Value was Null: " + message);
        }
    }
}
