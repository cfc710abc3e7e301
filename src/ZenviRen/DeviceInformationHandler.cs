/*
 * Reads device storage and memory sizes on Android by calling methods on the current Unity player
 * activity through AndroidJavaObject, returning each as an unsigned byte count.
 */
using UnityEngine;

namespace ZenviRen
{
    public class DeviceInformationHandler : MonoBehaviour
    {
        public ulong GetAvailableStorageByteSize(bool isExternal)
        {
            // Each call looks up the player class and currentActivity again; nothing is cached
            // between calls.
            var androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            // The activity must define this method taking a boolean and returning a long.
            var value = currentActivity.Call<long>("CallNativeGetAvailableStorageByteSize", isExternal);
            // The long is cast to ulong unchecked, so a negative value would wrap to a very large
            // count.
            return (ulong)value;
        }

        public ulong GetAvailableMemoryByteSize()
        {
            var androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            var value = currentActivity.Call<long>("CallNativeGetAvailableMemoryByteSize");
            return (ulong)value;
        }

        public ulong GetTotalMemoryByteSize()
        {
            var androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            var value = currentActivity.Call<long>("CallNativeGetTotalMemoryByteSize");
            return (ulong)value;
        }
    }
}
