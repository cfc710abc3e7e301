/*
 * Resets the app to its start scene. It clears the saved login, gathers scene root objects under
 * one new object, and stops downloads. It then tears down pools, handlers, tweens, bundles and
 * modules, loads StartScene, and unloads leftover assets once the load finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Melvezo;
using NPA;
using ZenviRen;
using ZenviRen.Presentation;
using ZenviRen.AssetBundle;

namespace IxmeZa
{
	public static class RestartManager
	{
		public static ToyModule toyModule;
		public static void Restart()
		{
			Debug.Log("[App.cs] Restart");

			NPAccount.Saved.AccessToken = string.Empty;
			NPAccount.Saved.CheckInType = CheckInType.Manual;
			NPAccount.Saved.AutoAuthUid = string.Empty;
			NPAccount.Saved.Save(); 

			var rootGOList = new List<GameObject>();

			// Roots from every loaded scene are collected, except the two objects named by
			// NPAccount and RunOnMainThread.
			foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>())
			{
				if (go.transform.parent == null)
				{
					if (go.scene.isLoaded)
					{
						if (go.name == NPAccount.Instance.GAMEOBJECT_NAME ||
							 go.name == Melvezo.RunOnMainThread.GAMEOBJECT_NAME)
							continue;

						rootGOList.Add(go); 
					}
				}
			}

			var rootOfRoot = new GameObject("___RootOfRoot___");
			for (var i = 0;i < rootGOList.Count; ++i)
				rootGOList[i].transform.SetParent(rootOfRoot.transform);
			 
			GameSystem.FindModule<AssetBundleModule>().StopDownloadAdditional();
			EffectPrefabPool.Cleanup();
			Handlers.Unregister(null);
			Holder.Unregister();
			Scheduler.Clear();

			DOTween.Clear(true);
			AssetBundle.UnloadAllAssetBundles(false);
			AssetBundleManager.Module = null;

			GameSystem.FindModule<LoginModule>().Logout();

			// The ToyModule reference is stored in the static field before GameSystem.Cleanup
			// runs.
			toyModule = GameSystem.FindModule<ToyModule>();
			GameSystem.Cleanup();
			Resources.UnloadUnusedAssets();
			SceneManager.LoadSceneAsync("StartScene").completed += new System.Action<AsyncOperation>((op)=> 
			{ 
				// The first unload kept loaded assets; this one, run after the scene load
				// completes, unloads them as well.
				AssetBundle.UnloadAllAssetBundles(true);
				Resources.UnloadUnusedAssets();
			});
		}
	}
}
