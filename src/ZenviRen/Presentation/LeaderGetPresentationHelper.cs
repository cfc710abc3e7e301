/*
 * Plays the two-stage leader-acquisition cutscene. The constructor registers the helper and
 * instantiates both the start and end prefabs up front. StartPresentation switches to the start
 * camera. A ChangeToEndSequence message switches to the end camera and starts the end
 * presentation. Completion or interruption restores the game camera and then ends the play. Every
 * camera switch goes through a ChangeCamera message handled by this same object.
 */
using System;
using UnityEngine;
using Melvezo;

namespace ZenviRen.Presentation
{
	public partial class LeaderGetPresentationHelper
	{
		readonly string startPrefabPath = "Prefabs/Cutscene/LeaderGet/LeadergetRoot_ver3";
		readonly string endPrefabPath = "Prefabs/Cutscene/LeaderGet/leaderget_AllOutRoot"; 
		
		public bool IsPlaying { get; private set; }
		
		private Camera gameCamera;
		
		private Action onComplete;
		
		private Action mustComplete;
		
		public LeaderGetPresentationHelper(string leaderName, Action onComplete, Action mustComplete, bool autoPlay = true)
		{
			GameSystem.RegisterObject(this);
			
			// Cached before any camera switch deactivates it, because Camera.main would no longer
			// find it once inactive.
			gameCamera = Camera.main;
			
			this.onComplete = onComplete;
			this.mustComplete = mustComplete;

			var Root = GameObjectEx.Find("Root");
			var startGameObject = GameObject.Instantiate(IxmeZa.BundleResources.Load<GameObject>(startPrefabPath), Root.transform);
			
			startPresentation = startGameObject.GetOrAddComponent<LeaderGetStartPresentation>();
			startPresentation.Setup();
			
			var endGameObject = GameObject.Instantiate(IxmeZa.BundleResources.Load<GameObject>(endPrefabPath), Root.transform);
			
			endPresentation = endGameObject.GetOrAddComponent<LeaderGetEndPresentation>();
			endPresentation.Setup(leaderName);
			

			if (autoPlay)
			{
				StartPresentation();
			}
		}
		
		public void StartPresentation()
		{
			IsPlaying = true;
			
			var change = new ChangeCamera();
			change.CameraState = CameraState.StartCamera;
			change.Dispatch();
			
			startPresentation.StartPresentation();
		}
		
		#region MessageHandler
		
		public class PresentationCompleted : MessageBase { }
		
		[Melvezo.Handler]
		void OnHandle(PresentationCompleted msg)
		{
			// The camera change is dispatched before SafeEnd, while this object is still
			// registered to handle ChangeCamera.
			var change = new ChangeCamera();
			change.CameraState = CameraState.GameCamera;
			change.Dispatch();
			
			SafeEnd();
			
			// プレイリストをTOPに戻す
			Sound.SoundModule.ReturnToMenuPlaylist(true);
			
			
			if (onComplete != null)
			{
				onComplete();
			}
		}
		
		public class PresentationInterrupted : MessageBase { }
		
		[Melvezo.Handler]
		void OnHandle(PresentationInterrupted msg)
		{
			var change = new ChangeCamera();
			change.CameraState = CameraState.GameCamera;
			change.Dispatch();
			
			SafeEnd();
		}
		
		public class ChangeToEndSequence : MessageBase { }
		
		[Melvezo.Handler]
		void OnHandle(ChangeToEndSequence msg)
		{
			var change = new ChangeCamera();
			change.CameraState = CameraState.EndCamera;
			change.Dispatch();
			
			endPresentation.StartPresentation();
		}
		
		public enum CameraState
		{
			GameCamera,
			StartCamera,
			EndCamera,
		}
		
		public class ChangeCamera : MessageBase
		{
			public CameraState CameraState;
		}
		
		[Melvezo.Handler]
		void OnHandle(ChangeCamera msg)
		{
			// Each state disables the other two cameras and enables exactly one of the game, start
			// or end camera.
			switch (msg.CameraState)
			{
			case CameraState.GameCamera:
				
				startPresentation.SetCamera(false);
				endPresentation.SetCamera(false);
				gameCamera.gameObject.SetActive(true);
				
				break;
			case CameraState.StartCamera:
				
				gameCamera.gameObject.SetActive(false);
				endPresentation.SetCamera(false);
				startPresentation.SetCamera(true);
				
				break;
			case CameraState.EndCamera:
				
				gameCamera.gameObject.SetActive(false);
				startPresentation.SetCamera(false);
				endPresentation.SetCamera(true);
				
				break;
			}
		}
		
		/// <summary>
		/// The IsPlaying guard ensures unregistration and the PresentationEnd dispatch carrying
		/// mustComplete happen at most once per play.
		/// </summary>
		void SafeEnd()
		{
			if (IsPlaying)
			{
				IsPlaying = false;

				GameSystem.UnregisterObject(this);
			
				var presentationEnd = new PresentationEnd();
				presentationEnd.MustComplete = mustComplete;
				presentationEnd.Dispatch();
			}
		}
		#endregion
	}
}
