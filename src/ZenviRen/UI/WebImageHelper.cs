/*
 * Loads a web image into the attached Image, keeping a disk cache under the temporary cache
 * folder. Setting a URL, enabling the object or calling Refresh all go through StartLoadingImage.
 * That method runs LoadingImage either as a Unity coroutine or as a Chore. LoadingImage shows the
 * fallback sprite while it waits. It then swaps in a sprite built from the downloaded texture and
 * destroys the sprite it replaced. The two handle fields, loadingCoroutine and loadingChore, are
 * the shared state behind IsLoading, and every path that finishes or stops a load nulls them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ZenviRen.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	public partial class WebImageHelper : MonoBehaviour
	{
		public bool IsLoading
		{
			get
			{
				return this.loadingCoroutine != null || (this.loadingChore != null && !this.loadingChore.IsDone && !this.loadingChore.IsCanceled);
			}
		}

		protected string ImageUrl
		{
			get
			{
				if (this.imageUrl.IsNullOrEmpty())
				{
					return string.Empty;
				}
				return this.imageUrl;
			}
		}

		protected string CachePath
		{
			get
			{
				return Application.temporaryCachePath + "/WebImageCache/";
			}
		}

		public void SetImageUrl(string url)
		{
			this.imageUrl = url;
			// Passing IsLoading as the reload flag restarts a load that is still running, so it
			// picks up the new URL; otherwise a fresh load starts.
			this.StartLoadingImage(this.IsLoading);
		}

		private void OnEnable()
		{
			this.StartLoadingImage(false);
		}

		private void OnDisable()
		{
			if (this.loadingCoroutine != null)
			{
				base.StopCoroutine(this.loadingCoroutine);
				this.loadingCoroutine = null;
			}
			if (this.loadingChore != null)
			{
				this.loadingChore.Cancel();
				this.loadingChore = null;
			}
		}

		public virtual void Refresh()
		{
			if (this.IsLoading)
			{
				return;
			}
			this.StartLoadingImage(true);
		}

		protected void ClearOldCaches()
		{
			PathEx.AssurePath(this.CachePath);
			// Files not accessed for 7 days are deleted. A successful load refreshes its file's
			// access time, so images still in use survive this sweep.
			DateTime t = DateTime.Now - TimeSpan.FromDays(7.0);
			string[] files = Directory.GetFiles(this.CachePath);
			for (int i = 0; i < files.Length; i++)
			{
				if (File.GetLastAccessTime(files[i]) < t)
				{
					File.Delete(files[i]);
				}
			}
		}

		protected string GetCacheFilepath(string url)
		{
			if (url.IsNullOrEmpty())
			{
				return string.Empty;
			}
			int num = url.LastIndexOf('/');
			if (num == -1)
			{
				num = 0;
			}
			string text = url.Substring(num + 1);
			foreach (char value in Path.GetInvalidFileNameChars())
			{
				text = text.Replace(value, '_');
			}
			int num2 = text.LastIndexOf('.');
			if (num2 != -1)
			{
				text = text.Substring(0, num2);
			}
			return Path.Combine(this.CachePath, string.Format("{0:X}_{1}", url.GetHashCode(), text));
		}

		protected IEnumerator LoadingImageThroughSuf(string url, string localPath)
		{
			if (url.IsNullOrEmpty())
			{
				yield break;
			}
			PathEx.AssurePath(localPath);
			// Cleared first, so a failed request or an undecodable payload leaves null, and the
			// caller treats that as failure.
			this.returnedTexture = null;
			HttpModule.LoadRequest req = new HttpModule.LoadRequest
			{
				WebPath = url,
				LocalCachePath = localPath,
				FallbackToCache = true
			};
			yield return WaitFor.Reply<HttpModule.LoadRequest>(req, null);
			if (req.Success && req.Data != null)
			{
				// The 0x0 size is only a placeholder. LoadImage resizes the texture to the decoded
				// image, and true marks it non-readable afterwards.
				Texture2D texture2D = new Texture2D(0, 0, TextureFormat.RGBA32, false);
				if (texture2D.LoadImage(req.Data, true))
				{
					this.returnedTexture = texture2D;
				}
			}
			yield break;
		}

		protected virtual IEnumerator LoadingImage(bool isChore)
		{
			this.ClearOldCaches();
			Image image = base.GetComponent<Image>();
			// While loading, the fallback sprite is shown fully transparent. It becomes visible
			// only after the load ends, by the fade below or directly.
			if (image.sprite == null)
			{
				image.sprite = this.defaultFallback;
				image.color = new Color(0f, 0f, 0f, 0f);
				image.enabled = true;
			}
			string imageUrl = this.ImageUrl;
			if (imageUrl.IsNullOrEmpty())
			{
				// Clearing the handles here makes IsLoading false even though no download ran.
				this.loadingCoroutine = null;
				this.loadingChore = null;
				yield break;
			}
			string localPath = this.GetCacheFilepath(imageUrl);
			if (!localPath.IsNullOrEmpty())
			{
				PathEx.AssurePath(localPath);
			}
			yield return this.LoadingImageThroughUnityOnly(imageUrl, localPath, isChore);
			// The object can be destroyed during the wait, so no component is touched in that
			// case.
			if (!this.IsDestroyed())
			{
				if (this.returnedTexture != null)
				{
					Texture2D texture2D = this.returnedTexture;
					texture2D.filterMode = FilterMode.Bilinear;
					texture2D.mipMapBias = -2f;
					texture2D.hideFlags = HideFlags.HideAndDontSave;
					try
					{
						// Failing to update the access time is ignored; at worst the file is
						// removed by a later sweep.
						File.SetLastAccessTimeUtc(localPath, DateTime.UtcNow);
					}
					catch (Exception)
					{
					}
					Sprite obj = null;
					image = base.GetComponent<Image>();
					// Only sprites named with "<web>", which this method creates, are freed after
					// replacement. A fallback or other asset sprite is never destroyed here.
					if (image.sprite != null && image.sprite.name.StartsWith("<web>"))
					{
						obj = image.sprite;
					}
					Sprite sprite = Sprite.Create(texture2D, Rect.MinMaxRect(0f, 0f, (float)texture2D.width, (float)texture2D.height), Vector2.one * 0.5f);
					sprite.name = "<web>" + imageUrl;
					sprite.hideFlags = HideFlags.HideAndDontSave;
					image.sprite = sprite;
					if (Application.isPlaying && this.usingFadeInAfterLoading)
					{
						image.DOColor(Color.white, 0.25f);
					}
					else
					{
						image.color = Color.white;
					}
					if (obj != null)
					{
						Texture2D oldTexture = obj.texture;
						obj.DestroySelf();
						oldTexture.DestroySelf();
					}
				}
				else if (this.defaultFallback != null)
				{
					if (Application.isPlaying && this.usingFadeInAfterLoading)
					{
						image.DOColor(Color.white, 0.25f);
					}
					else
					{
						image.color = Color.white;
					}
				}
				else
				{
					// With neither a texture nor a fallback, the Image is hidden instead of
					// showing an empty sprite.
					image.enabled = false;
				}
				this.loadingCoroutine = null;
				this.loadingChore = null;
			}
			yield break;
		}

		public void StartLoadingImage(bool reload = false)
		{
			// Before GameSystem is initialized, or outside play mode, a plain coroutine is used;
			// otherwise the load runs as a Chore. In both branches a running load is kept unless
			// reload is true, in which case it is stopped and replaced.
			if (!GameSystem.IsInitialized || !Application.isPlaying)
			{
				if (this.loadingCoroutine != null)
				{
					if (!reload)
					{
						return;
					}
					base.StopCoroutine(this.loadingCoroutine);
					this.loadingCoroutine = null;
				}
				this.loadingCoroutine = base.StartCoroutine(this.LoadingImage(false));
				return;
			}
			if (this.loadingChore != null)
			{
				if (!reload)
				{
					return;
				}
				this.loadingChore.Cancel();
				this.loadingChore = null;
			}
			this.loadingChore = Chore.Create(this.LoadingImage(true));
			this.loadingChore.Execute();
		}
	}
}
