/*
 * Sets the render resolution and reports the on-screen keyboard height, keeping the device size,
 * full-screen choice and soft-key presence in static state. StaticInit seeds the device size from
 * Screen and applies the default size. SetResolution refreshes the Android device size, matches
 * the target to the device aspect on phones, colors the system bars when windowed, applies the
 * size, saves the full-screen flag and starts a delayed canvas rebuild.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;

namespace ZenviRen
{
	public partial class ResolutionModule : Module
	{
		public class GetKeyboardHeight : QueryBase
		{
			[QueryReply]
			public float Height;
		}

		public class ChangeResolution : RequestBase
		{
			public int TargetWidth;
			public int TargetHeight;
			public bool UseFullScreen;
		}

		public static int DefaultWidth => (int)ScreenEx.DEFAULT_SCREEN_SIZE.x;
		public static int DefaultHeight => (int)ScreenEx.DEFAULT_SCREEN_SIZE.y;
		public static int DeviceWidth { get; private set; }
		public static int DeviceHeight { get; private set; }
		/// <summary>
		/// Stored in PlayerPrefs under FullScreen. A missing key reads as 1, so full screen is the
		/// default, and the setter saves at once.
		/// </summary>
		public static bool FullScreen
		{
			get { return (PlayerPrefs.GetInt("FullScreen", 1) > 0 ? true : false); }
			private set { PlayerPrefs.SetInt("FullScreen", value ? 1 : 0); PlayerPrefs.Save(); }
		}
		public static bool HasSoftKeyArea { get; private set; }

		public static void StaticInit()
		{
			// Seeded from Screen, then replaced on Android by SetResolution through RefreshDeviceResolution.
			DeviceHeight = Screen.height;
			DeviceWidth = Screen.width;

			SetResolution(DefaultWidth, DefaultHeight, FullScreen);
		}

		public static void SetResolution(int w, int h, bool full)
		{
			RefreshDeviceResolution(full);

			float width = w;
			float height = h;

			if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
			{
				float ratioX= (float)DeviceWidth / width;
				float ratioY= (float)DeviceHeight / height;
				// On phones one target side is kept and the other is stretched to the device
				// aspect. For 720x1280 on a 1080x2400 device, ratioX is 1.5, ratioY is 1.875 and
				// ratio is 0.8, so height becomes 1600 and 720x1600 has the device's 0.45 aspect.
				float ratio = ratioX / ratioY;
				
				if (ratio > 1)
				{
					width *= ratio;
				}
				else
				{
					height /= ratio;
				}
			}

			SetNavigationStatusBarColor(full, Color.black);
			Screen.SetResolution((int)width, (int)height, full);
			FullScreen = full;

			Chore.Execute(RefreshCanvases());
		}


		static void ApplyNavigationStatusBarColor(Color color)
		{
			using var ar = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			using var window = ar.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindow");

			int colorKey = color.ToARGB();
			window.Call("addFlags", int.MinValue);//(WindowManager.LayoutParams.FLAG_DRAWS_SYSTEM_BAR_BACKGROUNDS);
			window.Call("setStatusBarColor", colorKey);
			window.Call("setNavigationBarColor", colorKey);
		}

		static void SetNavigationStatusBarColor(bool fullscreen, Color color)
		{
			if (fullscreen)
				return;

			RunOnAndroidUiThread(() => ApplyNavigationStatusBarColor(color));
		}

		/// <summary>
		/// 캔버스 레이아웃 강제 전체 리빌드
		/// 
		/// UI_LayoutGroup_Fix 스크립트 추가와연계하여 사용할것.
		/// </summary>
		/// <returns></returns>
		static IEnumerator RefreshCanvases()
		{
			// 모드 변경되면 바로 적용 안되므로 3프레임 대기
			yield return WaitFor.Update();
			yield return WaitFor.Update();
			yield return WaitFor.Update();
			yield return WaitFor.Seconds(0.1f);

			// Every RectTransform Unity has loaded, inactive ones included, is marked between two
			// forced canvas updates, so the second update lays out the marked ones.
			Canvas.ForceUpdateCanvases();

			RectTransform[] rectTms = Resources.FindObjectsOfTypeAll<RectTransform>();
			foreach (RectTransform c in rectTms) LayoutRebuilder.MarkLayoutForRebuild(c);
			
			Canvas.ForceUpdateCanvases();
		}

		[Handler]
		IEnumerator OnChangeResolution(ChangeResolution request)
		{
			SetResolution(
				request.TargetWidth,
				request.TargetHeight,
				request.UseFullScreen
				);

			// The reply waits two frames, so it can arrive before RefreshCanvases has rebuilt the
			// layout, since that waits three frames and 0.1 seconds.
			yield return WaitFor.Update();
			yield return WaitFor.Update();

			request.Reply();
		}

		public static void RefreshDeviceResolution(bool fullscreen)
		{
			// The device's metrics are read from Android; elsewhere the sizes seeded from Screen stay.
			if (!UnityPlatform.IsAndroid)
				return;

			using var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// One DisplayMetrics object is filled twice: first by getMetrics with the app's usable
			// area, then by getRealMetrics with the whole display. Each value has to be read right
			// after its own call.
			using var dpObject = new AndroidJavaObject("android.util.DisplayMetrics");
			using var uPlayer = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")
				.Call<AndroidJavaObject>("getWindowManager")
				.Call<AndroidJavaObject>("getDefaultDisplay");

			// 실제 높이
			uPlayer.Call("getMetrics", dpObject);
			int otherHeight = dpObject.Get<int>("heightPixels");

			// 전체
			uPlayer.Call("getRealMetrics", dpObject);
			DeviceWidth = dpObject.Get<int>("widthPixels");
			int fullHeight = dpObject.Get<int>("heightPixels");
			// Full screen uses the whole display height and windowed mode the usable height. With
			// 2400 real and 2260 usable pixels, HasSoftKeyArea is true and a windowed DeviceHeight
			// is 2260.
			DeviceHeight = fullscreen ? fullHeight : otherHeight;

			HasSoftKeyArea = fullHeight > otherHeight;
		}

		[Handler]
		bool OnHandler(GetKeyboardHeight msg)
		{
			msg.Height = KeyboardHeight();
			return true;
		}

		public float KeyboardHeight()
		{
			float curKeyboardHeight = 0f;
			float androidKeyboardHeight = 0f;
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject view = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView"), rect = new AndroidJavaObject("android.graphics.Rect"))
			{
				view.Call("getWindowVisibleDisplayFrame", rect);
				int visibleWindowHeight = rect.Call<int>("height");
				Debug.Log("Screen.height: " + Screen.height);
				Debug.Log("DeviceHeight: " + DeviceHeight);
				Debug.Log("visibleWindowHeight: " + visibleWindowHeight);


				androidKeyboardHeight = DeviceHeight - visibleWindowHeight;
				Debug.Log("androidKeyboardHeight: " + androidKeyboardHeight);

			}
			// The keyboard size in device pixels is the gap between DeviceHeight and the visible
			// frame, scaled to the render height. With DeviceHeight 2260, visible 1460 and
			// Screen.height 1600, 800 / 2260 * 1600 gives about 566.
			curKeyboardHeight = (androidKeyboardHeight / DeviceHeight) * Screen.height;
			Debug.Log("keyboardHeight: " + curKeyboardHeight);

			return curKeyboardHeight;
		}
	}
}
