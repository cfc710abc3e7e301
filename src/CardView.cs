/*
 * Abstract base for card visuals. It declares what a card layout must provide and registers each
 * instance with GameSystem and its own Dispatcher once. Awake calls Initialize. If GameSystem is
 * not ready yet, registration is skipped and isInitialized stays false, so a subclass can call the
 * protected Initialize later. It also computes the world position of the character's face from
 * repository data.
 */
using System;
using ZenviRen;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class CardView : UIBehaviour, IDispatcherHolder
{
	#region Public Fields
	public Dispatcher Dispatcher = new Dispatcher();
	#endregion
	
	#region Private Fields
	/// <summary>
	/// True only after registration succeeded. OnDestroy uses it so that only registered cards are
	/// unregistered.
	/// </summary>
	[NonSerialized] private bool isInitialized;
	#endregion

	public abstract void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0);

	public abstract CardInfo GetCardInfo();

	public abstract bool IsGrayscale { get; set; }

	public abstract bool IsBackSide { get; set; }

	public abstract bool VisibleShadow { get; set; }

	public abstract bool VisibleGlow { get; set; }
	public abstract bool VisibleWatchMarker { get; set; }

	public abstract CardViewType ViewType { get; }

	/// <summary>
	/// Default for layouts without glow fading. It only logs a warning.
	/// </summary>
	public virtual void SetFade(float glowDuration, Ease glowEase, float syncTime = 0f)
	{
		Debug.LogWarning($"SetFade Not supported. {gameObject.name}");
	}

	#region Unity Methods

	protected override void Awake()
    {
	    Initialize();
    }

    protected override void OnEnable()
    {
    }

    protected override void OnDestroy()
    {
	    if (GameSystem.IsInitialized && isInitialized)
		    GameSystem.UnregisterObject(this);
	    Dispatcher.Cleanup();
    }
    #endregion
    
    #region ObjectDispatcher
    
    Dispatcher IDispatcherHolder.Dispatcher => Dispatcher;
    
    protected void Initialize()
    {
	    if(this.isInitialized)
			return;
	    
	    if(!GameSystem.IsInitialized)
			return;
	    
	    Dispatcher.RegisterMethods(this);
	    GameSystem.RegisterObject(this);
	    this.isInitialized = true;
	    
	    this.OnInitialize();
    }
    
    protected virtual void OnInitialize() { }
    
    #endregion

    /// <summary>
    /// The face offset is scaled by the character scale, then shifted by the character offset and
    /// the rect center before conversion to world space. For example, a face at (10,20) with scale
    /// (2,2) and offset (5,0) gives (25,40) plus the rect center.
    /// </summary>
    public Vector3 GetFaceWorldPosition()
    {
	    var cardInfo = GetCardInfo();
	    var characterName = cardInfo.CardName;

	    // The placeholder name "Me" is replaced through the ref parameter by the player's avatar
	    // name before the lookups.
	    if (characterName == "Me")
		    AssetBundleManager.FindPlayerAvatarName(ref characterName);

	    var characterViewData = CardDataRepository.FindCardViewData(characterName, ViewType);
	    var characterOffset = characterViewData.CharacterOffset.ToVector2();
	    var characterScale = characterViewData.CharacterScale.ToVector2();

	    var characterFaceData = CardDataRepository.FindCardViewFaceData(characterName);
	    var faceOffestPosition = characterFaceData.FacePosition.ToVector2();

	    var facePosition = Vector2.Scale(faceOffestPosition, characterScale) + characterOffset;
	    var rectTransform = gameObject.GetComponent<RectTransform>();
	    facePosition += rectTransform.rect.center;

	    return transform.TransformPoint(facePosition);
    }
}
