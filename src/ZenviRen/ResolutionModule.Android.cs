using System;
using UnityEngine;

namespace ZenviRen
{
	public partial class ResolutionModule
	{
		/// <summary>
		/// Window calls go to the activity's UI thread, which runs the action later.
		/// </summary>
		static void RunOnAndroidUiThread(Action action)
		{
			using var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			using var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("runOnUiThread", new AndroidJavaRunnable(action));
		}
	}
}
