/*
 * Plays the card-acquisition cutscene and reports when it ends. The constructor registers the
 * helper for message handling and makes sure a GyroModule exists. It then instantiates one of two
 * prefabs under the "Root" object, chosen by the card's type, and sets up the presentation on it.
 * StartPresentation hides the main camera and starts the presentation. PresentationCompleted ends
 * the play, returns to the menu playlist, restores the camera and then calls onComplete.
 * PresentationInterrupted only ends the play.
 */
using System;
using UnityEngine;
using Melvezo;

using ZenviRen;
using ZenviRen.CardGetScene;
using ZenviRen.Presentation;

public partial class CardGetPresentationHelper
{
	readonly string actionPrefab = "Prefabs/Cutscene/CardGet/CardGetRoot_New_Action";
	readonly string characterPrefab = "Prefabs/Cutscene/CardGet/CardGetRoot_New";
	
	public bool IsPlaying { get; private set; }
	
	private Action onComplete;
	private Action mustComplete;
	private Camera cameraCache;
	
	public CardGetPresentationHelper(string cardName, Action onComplete, Action mustComplete, bool autoPlay = true)
	{
		GameSystem.RegisterObject(this);
		
		// モジュールがなければ作る
		GyroModule gyro = GameSystem.FindModule<GyroModule>();
		
		if (gyro == null)
		{
			GameSystem.RegisterModule(new GyroModule(), ModulePriority.Default);
			
			// The removal is appended to the caller's mustComplete before it is stored, so only a
			// GyroModule created here is unregistered when mustComplete runs; a module that
			// already existed is left in place.
			mustComplete +=
				()=>
				{
					GyroModule setting = GameSystem.FindModule<GyroModule>();
					
					if (setting != null)
					{
						GameSystem.UnregisterModule(setting);
					}
				};
		}
		
		this.onComplete = onComplete;
		this.mustComplete = mustComplete;
		
		// Cached before StartPresentation deactivates it, because Camera.main only finds enabled
		// cameras and could not return it afterwards for re-activation.
		cameraCache = Camera.main;

		var Root = GameObjectEx.Find("Root");
		var presentationGameObject = GameObject.Instantiate(IxmeZa.BundleResources.Load<GameObject>(IsActionCard(cardName) ? actionPrefab : characterPrefab), Root.transform);
		
		presentation = presentationGameObject.GetOrAddComponent<ZenviRen.CardGetScene.CardGetPresentation>();
		presentation.Setup(cardName);

		if (autoPlay)
		{
			StartPresentation();
		}
	}
	
	public void StartPresentation()
	{
		IsPlaying = true;
		
		if (cameraCache != null)
		{
			cameraCache.gameObject.SetActive(false);
		}
		presentation.StartPresentation();
	}
	
	#region MessageHandler
	
	public class PresentationCompleted : MessageBase { }
	
	[Melvezo.Handler]
	void OnHandle(PresentationCompleted msg)
	{
		SafeEnd();
		
		// プレイリストをTOPに戻す
		ZenviRen.Sound.SoundModule.ReturnToMenuPlaylist(true);
		
		if (cameraCache != null)
		{
			cameraCache.gameObject.SetActive(true);
		}

		if (onComplete != null)
			onComplete();
	}
	
	public class PresentationInterrupted : MessageBase { }
	
	[Melvezo.Handler]
	void OnHandle(PresentationInterrupted msg)
	{
		SafeEnd();
	}
	
	/// <summary>
	/// The IsPlaying guard makes completion followed by interruption, or a repeat message,
	/// unregister and dispatch PresentationEnd only once per play.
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
	
	/// <summary>
	/// Event cards use actionPrefab and every other card type uses characterPrefab.
	/// </summary>
	bool IsActionCard(string cardName)
	{
		var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);
		var cardType = cardData.cardType;
		
		return cardType == EvtaRel.Data.CardType.EventCard;
	}
	#endregion
}
