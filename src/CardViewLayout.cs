/*
 * Builds the picture layers of a card view from card data. It picks a normal layout or an
 * event-card layout, loads character, background and action sprites from asset bundles (high
 * resolution first, then fallbacks), and then applies per-card view data from the repository:
 * offsets, scales and fx overlays. Set stores the data and calls UpdateSprites, which works either
 * in one call or, when AsyncMode is on, as a chore that loads over several frames and then
 * dispatches AsyncUpdateComplete. Subclasses fill the scene fields in their OnInitialize override.
 * Fx instances live in fxList, and their positions in it are the indices used by GetFx and
 * RemoveFx.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using AssetBundle = ZenviRen.AssetBundle;

public abstract class CardViewLayout : CardView
{
	/// <summary>
	/// Scene references filled by subclasses; each Resize field is looked up on the same child as
	/// its image, and CharacterResize may be a MaskedImage that also receives a mask texture.
	/// </summary>
	protected UnityEngine.UI.Image CharacterImage;
	protected ResizableImage CharacterResize;
	protected UnityEngine.UI.Image ActionImage;
	protected UnityEngine.UI.Image BackgroundImage;
	protected ResizableImage BackgroundResize;
	protected Transform FxRoot;
	/// <summary>
	/// Template cloned under FxRoot by AddFx; while either is null, no fx can be added.
	/// </summary>
	protected Transform FxPrefab;
	protected Transform BackSide;
	protected UnityEngine.UI.Image ShadowImage;				// -> CardView.VisibleShadow로 둥둥.
	protected UnityEngine.UI.Image GlowImage;				// -> CardView.VisibleGlow로 둥둥.

	protected EvtaRel.Data.CardData		Data;
	protected EvtaRel.Data.CardViewData	ViewData;
	protected int							Level;
	/// <summary>
	/// Created on the first AddFx, so it stays null for views that never add fx.
	/// </summary>
	[NonSerialized] private List<CardViewFx>			fxList;

	private Melvezo.Chore	asyncUpdateSpritesChore;
	/// <summary>
	/// True only while the loading chore runs; UpdateSprites cancels the old chore only in that
	/// window.
	/// </summary>
	private bool			isAsyncUpdating;
	/// <summary>
	/// True for every card except event cards; copied onto each new fx and checked before the
	/// built-in mask fallback.
	/// </summary>
	private bool			useExtended;

	// <---------- Overrided Methods ---------->

	public virtual Vector2 CharacterOffset
	{
		get { return CharacterResize.Offset; }
		set { CharacterResize.Offset = value; }
	}

	public virtual Vector2 CharacterScale
	{
		// The public scale is the resizer scale times the resolution factor, and the setter
		// divides, so values round-trip: with a factor of 0.5 and a stored scale of 2, the getter
		// returns 1, and setting 1 stores 2 again.
		get { return CharacterResize.Scale * CharacterImageResolution.ResolutionScale(); }
		set { CharacterResize.Scale = value / CharacterImageResolution.ResolutionScale(); }
	}

	public virtual Vector2 BackgroundOffset
	{
		get { return BackgroundResize.Offset; }
		set { BackgroundResize.Offset = value; }
	}

	public virtual Vector2 BackgroundScale
	{
		get { return BackgroundResize.Scale * BackgroundImageResolution.ResolutionScale(); }
		set { BackgroundResize.Scale = value / BackgroundImageResolution.ResolutionScale(); }
	}

	/// <summary>
	/// Zero before the first AddFx.
	/// </summary>
	public virtual int FxCount
	{
		get
		{
			if (fxList == null) { return 0; }
			return fxList.Count;
		}
	}
	
	/// <summary>
	/// Without a BackSide object, the getter reports false and the setter does nothing.
	/// </summary>
	public override bool IsBackSide
	{
		get
		{
			if (!BackSide) { return false; }
			return BackSide.GetActiveSelf();
		}
		set
		{
			if (!BackSide) { return; }
			BackSide.SetActive(value);
		}
	}

	public override bool VisibleShadow
	{
		get
		{
			if (!ShadowImage) { return false; }
			return ShadowImage.GetActiveSelf();
		}
		set
		{
			if (!ShadowImage) { return; }
			ShadowImage.SetActive(value);
		}
	}

	public override bool VisibleGlow
	{
		get
		{
			if (!GlowImage) { return false; }
			return GlowImage.GetActiveSelf();
		}
		set
		{
			if (!GlowImage) { return; }
			GlowImage.SetActive(value);
		}
	}

	/// <summary>
	/// The getter always returns false; the setter only logs a warning naming another view type to
	/// use.
	/// </summary>
	public override bool IsGrayscale
	{
		get { return DebugNotSupportedPropertyGet(this, nameof(IsGrayscale), false); }
		set { DebugNotSupportedPropertySet(this, nameof(IsGrayscale), value, "Graysclae을 사용하려면 CardViewImage를 사용하세요."); }
	}

	public override bool VisibleWatchMarker { get; set; }

	/// <summary>
	/// Must be set before Set or UpdateSprites to take the chore-based loading path.
	/// </summary>
	public virtual bool AsyncMode { get; set; }

	/// <summary>
	/// High only when a high-resolution sprite was found, otherwise Low; the Scale properties
	/// convert through these values.
	/// </summary>
	public CardDataImageResolution CharacterImageResolution { get; protected set; }
	public CardDataImageResolution BackgroundImageResolution { get; protected set; }
	public CardDataImageResolution ActionImageResolution { get; protected set; }

	/// <summary>
	/// Cancels a pending load so it cannot touch images after the view is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (asyncUpdateSpritesChore != null)
		{
			asyncUpdateSpritesChore.Cancel();
			asyncUpdateSpritesChore = null;
		}
	}

	/// <summary>
	/// Same layouts as the synchronous path, but each load yields. Character, background and mask
	/// load in that order, and view data is applied only after all of them, because the Scale
	/// setters divide by the resolutions the loads just set.
	/// </summary>
	private System.Collections.IEnumerator AsyncUpdateSpritesChore()
	{
		isAsyncUpdating = true;

		// tempImage, when present, replaces the card name for every asset and view-data lookup
		// below.
		var cardName = string.IsNullOrEmpty(Data.tempImage) ? Data.name : Data.tempImage;
		if (Data.cardType != EvtaRel.Data.CardType.EventCard)
		{
			if (ActionImage != null) { ActionImage.SetActive(false); }
			BackgroundImage.SetActive(true);
			CharacterImage.SetActive(true);

			var load = Melvezo.WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", CharacterImage));
			yield return load;
			CharacterImageResolution = load.Value;

			load = Melvezo.WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "bg", BackgroundImage));
			yield return load;
			BackgroundImageResolution = load.Value;

			var maskedImage = CharacterResize as MaskedImage;
			if (maskedImage != null)
			{
				// When the bundle has no mask for this card, the built-in mask under Images/Card
				// is used instead.
				var maskAsset = Melvezo.WaitFor.Return<Texture2D>(AssetBundle.AssetBundleManager.LoadCardAssetAsync<Texture2D>(cardName, "character_mask", false));
				yield return maskAsset;

				Texture2D maskTexture = maskAsset;
				if (maskTexture == null)
				{
					maskTexture = IxmeZa.BundleResources.Load<Texture2D>("Images/Card/character_mask");
				}
				maskedImage.AdditiveMaskTexture = maskTexture;
			}
		}
		else
		{
			if (ActionImage != null)
			{
				ActionImage.SetActive(true);
				CharacterImage.SetActive(false);
				var load = Melvezo.WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", ActionImage));
				yield return load;
				ActionImageResolution = load.Value;
			}
			else
			{
				CharacterImage.SetActive(true);
				var load = Melvezo.WaitFor.Return<CardDataImageResolution>(TryLoadHQCardAsset(cardName, "character", CharacterImage));
				yield return load;
				CharacterImageResolution = load.Value;
				ActionImageResolution = load.Value;
			}
			BackgroundImage.SetActive(false);
		}

		// Applied last so the scale conversion uses the final resolutions.
		ViewData = DB.CardDataRepository.FindCardViewData(cardName, ViewType);
		SetViewData(ViewData);
		isAsyncUpdating = false;

		// Listeners find the finished view in the CardView field.
		var msg = new AsyncUpdateComplete { CardView = this };
		msg.DelayedDispatch(0f);
	}

	/// <summary>
	/// Fallback chain: high-resolution async load, then default-resolution async, then
	/// default-resolution synchronous, then the "Dummy" card's asset. Only the first step reports
	/// High. The final Return hands the resolution to the caller's WaitFor wrapper as load.Value.
	/// </summary>
	private IEnumerator<Melvezo.ChoreReturn<CardDataImageResolution>> TryLoadHQCardAsset(string cardName, string assetName, UnityEngine.UI.Image targetImage)
	{
		var resolution = CardDataImageResolution.Low;
		var load = Melvezo.WaitFor.Return<Sprite>(AssetBundle.AssetBundleManager.LoadHQCardAssetAsync<Sprite>(cardName, assetName, false));
		yield return Melvezo.ChoreReturn.Control(load);

		if (load.Value != null)
		{
			targetImage.sprite = load.Value;
			resolution = CardDataImageResolution.High;
		}
		else
		{
			load = Melvezo.WaitFor.Return<Sprite>(AssetBundle.AssetBundleManager.LoadDefaultResolutionCardAssetAsync<Sprite>(cardName, assetName, false));
			yield return Melvezo.ChoreReturn.Control(load);

			if (load.Value != null)
			{
				targetImage.sprite = load.Value;
			}
			else
			{
				var sprite = AssetBundle.AssetBundleManager.LoadDefaultResolutionCardAsset<Sprite>(cardName, assetName);
				if (sprite != null)
				{
					targetImage.sprite = sprite;
				}
				else
				{
					load = Melvezo.WaitFor.Return<Sprite>(AssetBundle.AssetBundleManager.LoadCardAssetAsync<Sprite>("Dummy", assetName, true));
					yield return Melvezo.ChoreReturn.Control(load);
					// Assigned even when this last load yields null.
					targetImage.sprite = load.Value;
				}
			}
		}

		yield return Melvezo.ChoreReturn.Return(resolution);
	}

	// <---------- Public Methods ---------->

	public override void Set(EvtaRel.Data.CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
	{
		// Runs before the fields are assigned, so the layout references exist when UpdateSprites
		// uses them.
		Initialize();

		this.Data = data;
		Level = level;

		useExtended = Data.cardType != EvtaRel.Data.CardType.EventCard;
		UpdateSprites();
	}

	/// <summary>
	/// Offsets and scales go through the property setters, so the current resolutions matter. Fx
	/// are cleared and rebuilt, so repeated calls replace overlays rather than stacking them.
	/// </summary>
	public virtual void SetViewData(EvtaRel.Data.CardViewData viewData)
	{
		CharacterOffset = viewData.CharacterOffset;
		CharacterScale = viewData.CharacterScale;
		BackgroundOffset = viewData.BackgroundOffset;
		BackgroundScale = viewData.BackgroundScale;
		ClearFx();
		if (viewData.Fx != null)
		{
			foreach (var fx in viewData.Fx)
			{
				AddFx(fx.Path, fx.BlendMode, fx.Offset, fx.Scale, fx.Displacement, fx.IsAttached);
			}
		}
	}

	/// <summary>
	/// Inverse of SetViewData. Scales come back in resolution-adjusted units, and fxData stays null
	/// when there are no fx, which SetViewData accepts.
	/// </summary>
	public virtual EvtaRel.Data.CardViewData GetViewData()
	{
		EvtaRel.Data.CardViewFxData[] fxData = null;
		if (FxCount > 0)
		{
			fxData = new EvtaRel.Data.CardViewFxData[FxCount];
			for (var i = 0; i < FxCount; ++i)
			{
				var fx = GetFx(i);
				fxData[i] = new EvtaRel.Data.CardViewFxData(fx.Path, fx.BlendMode, fx.Offset, fx.Scale, fx.Displacement, fx.IsAttached);
			}
		}
		return new EvtaRel.Data.CardViewData(Data.name, ViewType, CharacterOffset, CharacterScale, BackgroundOffset, BackgroundScale, fxData);
	}

	/// <summary>
	/// Returns the new entry's index in fxList, or -1 when the prefab or root is missing. The clone
	/// is parented with worldPositionStays false, so it takes FxRoot's local space.
	/// </summary>
	public virtual int AddFx(string path, EvtaRel.Data.BlendMode blendMode, Vector2 offset, Vector2 scale, float displacement, bool isAttached)
	{
		if (FxPrefab == null || FxRoot == null) { return -1; }

		fxList = fxList ?? new List<CardViewFx>();

		var instance = UnityEngine.Object.Instantiate(FxPrefab, FxRoot, false);
		var fx = instance.GetComponent<CardViewFx>();
		if (fx != null)
		{
			fx.Path = path;
			fx.BlendMode = blendMode;
			fx.Offset = offset;
			fx.Scale = scale;
			fx.Displacement = displacement;
			fx.IsAttached = isAttached;
			fx.UseExtended = useExtended;
			fxList.Add(fx);
		}
		return fxList.Count - 1;
	}

	/// <summary>
	/// The index must lie between 0 and FxCount - 1, and fxList exists only after an AddFx.
	/// </summary>
	public virtual CardViewFx GetFx(int index)
	{
		return fxList[index];
	}

	/// <summary>
	/// Later entries shift down by one index. In the editor, DestroyImmediate is reserved through
	/// DPCModule rather than run inline.
	/// </summary>
	public virtual void RemoveFx(int index)
	{
		var fx = fxList[index];
		fxList.RemoveAt(index);
		if (Application.isEditor)
		{
			Melvezo.DPCModule.Reserve(0f, () => UnityEngine.Object.DestroyImmediate(fx.gameObject));
		}
		else
		{
			UnityEngine.Object.Destroy(fx.gameObject);
		}
	}

	/// <summary>
	/// Each object is deactivated and unparented first, so it vanishes and leaves FxRoot at once
	/// even though Destroy only takes effect after the current update. Entries already destroyed
	/// compare equal to null and are skipped.
	/// </summary>
	public virtual void ClearFx()
	{
		if (fxList == null) { return; }
		foreach (var fx in fxList)
		{
			if (fx == null) { continue; }
			fx.gameObject.SetActive(false);
			fx.transform.SetParent(null);
			if (Application.isEditor)
			{
				UnityEngine.Object.DestroyImmediate(fx.gameObject);
			}
			else
			{
				UnityEngine.Object.Destroy(fx.gameObject);
			}
		}
		fxList.Clear();
	}

	/// <summary>
	/// Uses the real card name even when a tempImage is in use.
	/// </summary>
	public override EvtaRel.CardInfo GetCardInfo()
	{
		return new EvtaRel.CardInfo(Data.name, Level);
	}

	// <---------- Protected Methods ---------->

	protected T DebugNotSupportedPropertyGet<T>(Component component, string propertyName, T value)
	{
		// Returns the given fallback value unchanged.
		return value;
	}

	protected void DebugNotSupportedPropertySet<T>(Component component, string propertyName, T value, string alternative = null)
	{
		// When no alternative text is given, a generic message naming the type and property is
		// built; the log includes the object's full transform path.
		alternative = alternative ?? $"{component.GetType()}은 {propertyName}을 지원하지 않습니다.";
		Debug.LogWarningFormat("{0}의 {1}에 {2} 값이 설정되었지만 적용되지 않았습니다. {3} ({4})", component.GetType(), propertyName, value, alternative, component.transform.GetFullName());
	}

	/// <summary>
	/// In async mode a running chore is cancelled so the latest Set wins. Otherwise an event card
	/// uses ActionImage if the layout has one and CharacterImage if not, every other card uses the
	/// normal layout, and view data is applied last in both cases.
	/// </summary>
	protected void UpdateSprites()
	{
		if (AsyncMode)
		{
			if (asyncUpdateSpritesChore != null && isAsyncUpdating)
			{
				asyncUpdateSpritesChore.Cancel();
			}

			asyncUpdateSpritesChore = Melvezo.Chore.Execute(AsyncUpdateSpritesChore);
		}
		else
		{
			if (Data.cardType == EvtaRel.Data.CardType.EventCard)
			{
				if (ActionImage != null) { ShowActionCardLayout(); }
				else { ShowCharacterImageAsActionCardLayout(); }
			}
			else
			{
				ShowNormalCardLayout();
			}

			ViewData = DB.CardDataRepository.FindCardViewData(string.IsNullOrEmpty(Data.tempImage) ? Data.name : Data.tempImage, ViewType);
			SetViewData(ViewData);
		}
	}

	/// <summary>
	/// The mask is looked up under Data.name. Only non-event cards reach this method, so
	/// useExtended is true here and the built-in mask covers a missing one.
	/// </summary>
	private void ShowNormalCardLayout()
	{
		if (ActionImage != null) { ActionImage.SetActive(false); }

		BackgroundImage.SetActive(true);
		CharacterImage.SetActive(true);

		CharacterImageResolution = TryApplyHQSprite(CharacterImage, "character");
		BackgroundImageResolution = TryApplyHQSprite(BackgroundImage, "bg");

		var maskedImage = CharacterResize as MaskedImage;
		if (maskedImage != null) 
		{
			var maskTexture = AssetBundle.AssetBundleManager.LoadCardAsset<Texture2D>(Data.name, "character_mask");
			if (maskTexture == null && useExtended)
			{
				maskTexture = IxmeZa.BundleResources.Load<Texture2D>("Images/Card/character_mask");
			}
			maskedImage.AdditiveMaskTexture = maskTexture;
		}
	}

	private void ShowActionCardLayout()
	{
		ActionImage.SetActive(true);
		CharacterImage.SetActive(false);
		BackgroundImage.SetActive(false);

		ActionImageResolution = TryApplyHQSprite(ActionImage, "character");
	}

	/// <summary>
	/// For layouts without an action image; both resolutions are set to the character's so either
	/// scale conversion matches.
	/// </summary>
	private void ShowCharacterImageAsActionCardLayout()
	{
		CharacterImage.SetActive(true);
		BackgroundImage.SetActive(false);

		CharacterImageResolution = TryApplyHQSprite(CharacterImage, "character");
		ActionImageResolution = CharacterImageResolution;
	}

	/// <summary>
	/// A tempImage on a completed card only logs an error and is still used. If no high-resolution
	/// sprite exists, the default-resolution asset is tried, then DefaultCardAsset, and both of
	/// these report Low.
	/// </summary>
	private CardDataImageResolution TryApplyHQSprite(UnityEngine.UI.Image targetImage, string assetName)
	{
		if (!string.IsNullOrEmpty(Data.tempImage) && Data.progress == EvtaRel.Data.Progress.Completed)
		{
			UnityEngine.Debug.LogError("Using TempImage as Completed State");
		}
		var cardName = string.IsNullOrEmpty(Data.tempImage) ? Data.name : Data.tempImage;
		var hqSprite = AssetBundle.AssetBundleManager.LoadHQCardAsset<Sprite>(cardName, assetName);
		if (hqSprite != null)
		{
			targetImage.sprite = hqSprite;
			return CardDataImageResolution.High;
		}
		
		targetImage.sprite = AssetBundle.AssetBundleManager.LoadDefaultResolutionCardAsset<Sprite>(cardName, assetName) ?? AssetBundle.AssetBundleManager.DefaultCardAsset<Sprite>(cardName, assetName);
		return CardDataImageResolution.Low;
	}

	/// <summary>
	/// Only logs when the child is missing; the out field stays null and the caller carries on.
	/// </summary>
	protected void SceneObject<T>(string path, out T comp) where T : UnityEngine.Component
	{
		comp = gameObject.FindChild<T>(path);
		if (comp == null)
		{
			UnityEngine.Debug.LogErrorFormat("Child not found. {0}<{1}>", path, typeof(T));
		}
	}

	/// <summary>
	/// Loads only while the field is still null, so a reference that is already assigned is kept.
	/// </summary>
	protected void Asset<T>(string path, ref T comp) where T : UnityEngine.Component
	{
		if (comp != null) { return; }
		comp = IxmeZa.BundleResources.Load<T>(path);
		if (comp == null)
		{
			UnityEngine.Debug.LogErrorFormat("Asset not found. {0}<{1}>", path, typeof(T));
		}
	}

	/// <summary>
	/// Non-empty entries fill the leading children in order and the remaining children are hidden.
	/// For example, with entries a, empty, b and four children, children 0 and 1 show a and b while
	/// 2 and 3 are hidden. The group needs at least as many children as there are non-empty
	/// entries.
	/// </summary>
	protected void SetSynergyIcons(Transform groupTransform, params string[] synergyList)
	{
		int index = 0;
		foreach (var synergy in synergyList)
		{
			if (!string.IsNullOrEmpty(synergy))
			{
				var sprite = DB.SynergyIconDataRepository.GetSprite(synergy, SynergyIconDataRepository.Type.DetailCard);
				var trans = groupTransform.GetChild(index);
				trans.SetActive(true);

				var uiImage = trans.GetComponent<UnityEngine.UI.Image>();
				uiImage.sprite = sprite;

				++index;
			}
		}

		for ( ; index < groupTransform.childCount; ++index)
		{
			var trans = groupTransform.GetChild(index);
			trans.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the first rarity children: rarity 3 with five children leaves 0 to 2 active and hides
	/// 3 and 4; zero or less hides all.
	/// </summary>
	protected void SetRarityGroupIcons(Transform gruopTrasnform, int rarity)
	{
		var childCount = gruopTrasnform.childCount;
		for (var i = 0; i < childCount; ++i)
		{
			gruopTrasnform.GetChild(i).SetActive(i < rarity);
		}
	}

	protected void SetTranslate(UnityEngine.UI.Text uiText, string localizeKey, params string[] args)
	{
		TextTranslatorEx.SetTextTranslator(uiText, localizeKey, args);
	}

	// <---------- Classes ---------->

	#region Messages

	public class AsyncUpdateComplete : Melvezo.MessageBase
	{
		/// <summary>
		/// The view whose asynchronous load has finished.
		/// </summary>
		public CardViewLayout CardView;
	}

	#endregion
}
