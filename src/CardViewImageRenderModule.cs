/*
 * Renders card layouts of two view types, hand and compact, into images and serves them through
 * one image cache per type. Handler checks a request, drops any queued request for the same view
 * image, and replies at once when the cache already holds a matching image at equal or higher
 * resolution. Otherwise it queues the request and starts the render chore. The chore fills the
 * matching layout, waits for its async update, renders it into that type's render texture and
 * stores the result. Init must run first, since it prepares the prefabs, sizes, caches and render
 * textures that the chore reads.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using IxmeZa;
using EvtaRel.Data;
using ZenviRen.AssetBundle;

[Melvezo.RegisterOnLoad(DontLoadOnPlayMode = true)]
public partial class CardViewImageRenderModule : Melvezo.Module
{
	/// <summary>
	/// Pending requests in arrival order. The chore takes them from index 0, and IsBusy reports
	/// true while any remain.
	/// </summary>
	List<RenderRequest> requestQueue = new List<RenderRequest>();

	/// <summary>
	/// Pixel sizes read from the prefabs' RectTransform rects and truncated to int. They size both
	/// the render textures and the cache entries.
	/// </summary>
	Melvezo.PointI handCardSize;
	Melvezo.PointI compactCardSize;

	CardViewLayout handCard = null;
	CardViewLayout compactCard = null;

	Melvezo.Chore renderProcessChore;

	CardViewImageCache handCache;
	RenderTexture handRT;

	CardViewImageCache compactCache;
	RenderTexture compactRT;

	/// <summary>
	/// Handler starts the chore only once this is set. Requests made before Init stay queued until
	/// a later request starts the chore.
	/// </summary>
	bool initialized = false;

	public CardViewImageRenderModule()
	{
	}

	public bool IsBusy()
	{
		return requestQueue.Count > 0;
	}

	public override void OnRegistered()
	{
	}

	public void Init()
	{
		initialized = true;

		handCardPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand");
		compactCardPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Compact");

		var handSize = handCardPrefab.GetComponent<RectTransform>().rect.size;
		handCardSize = new Melvezo.PointI((int)handSize.x, (int)handSize.y);
		var compactSize = compactCardPrefab.GetComponent<RectTransform>().rect.size;
		compactCardSize = new Melvezo.PointI((int)compactSize.x, (int)compactSize.y);

		SetupCanvas();

		// The chore is created once. Handler runs it only when it is not already executing, so a
		// single loop drains the queue.
		renderProcessChore = Melvezo.Chore.Create(RenderProcessChore);

		{
			// Loads the cache named "Hand". When Load returns null, a new cache is made at the
			// hand size, passing PointI.One.
			handCache = CardViewImageCache.Load("Hand");
			if (handCache == null)
			{
				handCache = new CardViewImageCache();
				handCache.Init("Hand", handCardSize, Melvezo.PointI.One);
			}
			// ARGB32 with no depth buffer, sized to the prefab. OnUnregistering releases it.
			handRT = RenderTexture.GetTemporary(handCardSize.x, handCardSize.y, 0, RenderTextureFormat.ARGB32);
		}

		{
			compactCache = CardViewImageCache.Load("Compact");
			if (compactCache == null)
			{
				compactCache = new CardViewImageCache();
				compactCache.Init("Compact", compactCardSize, Melvezo.PointI.One);
			}
			compactRT = RenderTexture.GetTemporary(compactCardSize.x, compactCardSize.y, 0, RenderTextureFormat.ARGB32);
		}
	}

	public override void OnUnregistering()
	{
		if (canvas)
		{
			Melvezo.GameObjectEx.Destroy(canvas.gameObject);
		}

		RenderTexture.ReleaseTemporary(compactRT); compactRT = null;
		compactCache = null;

		RenderTexture.ReleaseTemporary(handRT); handRT = null;
		handCache = null;

		canvas = null;

		handCard = null;
		compactCard = null;
	}

	/// <summary>
	/// Carries the card data, the level and the three hashes that key the cache lookup, plus the
	/// requested resolution. Texture is filled before any true reply.
	/// </summary>
	public class RenderRequest : Melvezo.SuccessRequestBase
	{
		public readonly CardViewImage ViewImage;

		public readonly CardViewType ViewType;
		public readonly CardData Data;
		public readonly CardViewData ViewData;

		public readonly int Level;
		public readonly int DataHash;
		public readonly int DataTranslateHash;
		public readonly int ViewHash;

		public readonly CardDataImageResolution RenderResolution;

		public Texture2D Texture;

		public RenderRequest(CardViewImage viewImage, CardViewType viewType, CardData data, CardViewData viewData, int level, int dataHash, int dataTranslateHash, int viewHash, CardDataImageResolution renderResolution)
		{
			ViewImage = viewImage;
			ViewType = viewType;
			Data = data;
			ViewData = viewData;
			Level = level;
			DataHash = dataHash;
			DataTranslateHash = dataTranslateHash;
			ViewHash = viewHash;
			RenderResolution = renderResolution;
		}
	}

	[Melvezo.RequestHandler]
	void Handler(RenderRequest req)
	{
		if (!IsValidRequest(req))
		{
			req.ReplyResult(false);
			return;
		}

		// A newer request for the same view image replaces an older queued one. Requests with a
		// null ViewImage never match, so nothing is removed for them.
		Melvezo.CollectionExtMethod.Remove(requestQueue, request => (req.ViewImage != null) ? request.ViewImage == req.ViewImage : false);

		var name = req.Data.name;
		var level = req.Level.ToString();
		var dataHash = req.DataHash;
		var dataTranslateHash = req.DataTranslateHash;
		var viewHash = req.ViewHash;
		var size = (req.ViewType == CardViewType.Hand) ? handCardSize : compactCardSize;
		var renderRes = req.RenderResolution;
		var cache = (req.ViewType == CardViewType.Hand) ? handCache : compactCache;

		// A hit needs every key and the size to match, and the stored image to be at least the
		// requested resolution. Otherwise the request is rendered.
		if (cache != null && cache.ExistImage(name, level, dataHash, dataTranslateHash, viewHash, size) && cache.IsHigherOrEqualResolutionTo(name, renderRes))
		{
			cache.GetImage(name, out req.Texture);
			req.ReplyResult(true);
			return;
		}

		requestQueue.Add(req);
		if (initialized && renderProcessChore.IsExecuting == false)
		{
			renderProcessChore.Execute();
		}
	}

	IEnumerator RenderProcessChore()
	{
		while (requestQueue.Count > 0)
		{
			// Rebuilds the canvas and both layouts when any of them has been destroyed.
			if (!canvas || !handCard || !compactCard)
			{
				SetupCanvas();
			}

			var req = requestQueue[0];
			requestQueue.RemoveAt(0);

			var name = req.Data.name;
			var level = req.Level.ToString();
			var dataHash = req.DataHash;
			var dataTranslateHash = req.DataTranslateHash;
			var viewHash = req.ViewHash;
			var size = (req.ViewType == CardViewType.Hand) ? handCardSize : compactCardSize;
			var renderRes = req.RenderResolution;
			var rt = (req.ViewType == CardViewType.Hand) ? handRT : compactRT;
			var cache = (req.ViewType == CardViewType.Hand) ? handCache : compactCache;

			// Checked again because an earlier render in this loop may already have produced the
			// image.
			if (!cache.ExistImage(name, level, dataHash, dataTranslateHash, viewHash, size) || !cache.IsHigherOrEqualResolutionTo(name, renderRes))
			{
				var v = (req.ViewType == CardViewType.Hand) ? handCard : compactCard;
				var tr = (req.ViewType == CardViewType.Hand) ? handCard.transform : compactCard.transform;

				v.Set(req.Data, req.Level, 0);

				// The layouts run in async mode, so the chore waits for the completion message
				// before capturing.
				yield return Melvezo.WaitFor.Message<CardViewLayout.AsyncUpdateComplete>(null);

				// Waits at most 11 frames (loopGuard 10 down to 0), leaving early once
				// Camera.current is set.
				for (int loopGuard = 10; loopGuard >= 0; loopGuard--)
				{
					// 에디터에서 글리치 방지.
					if (Camera.current != null) break;

					yield return null;
				}

				// note : 모든 UI요소가 정상적으로 갱신이 되지 않으며, 강제 동기처리.
				GraphicRenderTextureHelper.RenderGraphicNow(rt, (RectTransform)tr, Color.clear);
				cache.UpdateImage(name, req.Level.ToString(), dataHash, dataTranslateHash, viewHash, renderRes, size, rt);				
			}

			cache.GetImage(name, out var texture);
			req.Texture = texture;
			req.ReplyResult(true);

			// Also answers queued requests that share the type, card name and level, matching on
			// those three alone.
			ReplyAll(req.ViewType, name, level, texture);
		}

		// The caches are saved once the queue is empty, and each only if it changed.
		if (handCache.IsDirty) handCache.Save();
		if (compactCache.IsDirty) compactCache.Save();
	}

	/// <summary>
	/// Removes matches while iterating, so i steps back after each RemoveAt. For example, a match
	/// at index 2 is removed, i drops to 1, and the increment visits the item that was at index 3.
	/// </summary>
	void ReplyAll(CardViewType type, string name, string version, Texture2D texture)
	{
		for (int i = 0; i < requestQueue.Count; i++)
		{
			var request = requestQueue[i];

			var reqType = request.ViewType;
			var reqName = request.Data.name;
			var reqVersion = request.Level.ToString();

			if (reqType != type) continue;
			if (!string.Equals(reqName, name)) continue;
			if (!string.Equals(reqVersion, version)) continue;

			{
				request.Texture = texture;
				request.ReplyResult(true);
				requestQueue.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Handler replies false for any view type other than Hand or Compact, and for a request
	/// missing Data or ViewData.
	/// </summary>
	bool IsValidRequest(RenderRequest req)
	{
		if (req.ViewType != CardViewType.Hand && req.ViewType != CardViewType.Compact)
		{
			Debug.LogError("Requested for unsupported types");
			return false;
		}

		if (req.Data == null || req.ViewData == null)
		{
			Debug.LogError("Parameter missing in request");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Each call builds a new canvas holding one instance of each prefab. AsyncMode is on so that
	/// Set finishes through the AsyncUpdateComplete message.
	/// </summary>
	void SetupCanvas()
	{
		canvas = new GameObject("CardViewImageRenderModuleCanvas");
		var hand = UnityEngine.Object.Instantiate(handCardPrefab, canvas.transform);
		if (hand != null)
		{
			handCard = hand.GetComponent<CardViewLayout>();
			handCard.AsyncMode = true;
		}

		var compact = UnityEngine.Object.Instantiate(compactCardPrefab, canvas.transform);
		if (compact != null)
		{
			compactCard = compact.GetComponent<CardViewLayout>();
			compactCard.AsyncMode = true;
		}

		// In play mode the canvas survives scene loads. In edit mode the canvas and all its
		// children are hidden and not saved.
		if (Application.isPlaying)
			UnityEngine.Object.DontDestroyOnLoad(canvas);
		else
			SetHideFlags(canvas, HideFlags.HideAndDontSave);
	}

	/// <summary>
	/// Recurses over every descendant so the whole hierarchy gets the same flags.
	/// </summary>
	void SetHideFlags(GameObject go, HideFlags flags)
	{
		go.hideFlags = flags;
		foreach (Transform child in go.transform)
			SetHideFlags(child.gameObject, flags);
	}
}
