/*
 * Builds or reuses the card upgrade cut-scene under the "Root" object and feeds it the card and
 * user level numbers. It registers itself with GameSystem so it can receive the completion and
 * interruption messages. Both messages go through SafeEnd, which ends the run once and dispatches
 * PresentationEnd carrying mustComplete; only completion also restores the menu playlist and calls
 * onComplete.
 */
using ZenviRen.CardLevelUpScene;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using ZenviRen.Presentation;
using UnityEngine;

public partial class CardLevelUpPresentationHelper
{
	private readonly string prefabPath = "Prefabs/CutScene/CardUpGrade/CardUpGrade_ver2";

	private System.Action onComplete;
	private System.Action mustComplete;

	public CardLevelUpPresentationHelper(string cardName, System.Action onComplete, System.Action mustComplete, int beforeCardLevel, int afterCardLevel, int beforeUserLevel, int beforeUserValue, int rewardExp, bool autoPlay = true)
	{
		// Registration comes first so the [Handler] methods below receive PresentationCompleted
		// and PresentationInterrupted; SafeEnd undoes it.
		Melvezo.GameSystem.RegisterObject(this);
		this.onComplete = onComplete;
		this.mustComplete = mustComplete;

		var simplePresentationParent = GameObjectEx.Find("Root");
		// An existing child already named CardUpGrade_ver2 is reused, so the prefab is loaded and
		// instantiated only when none is found.
		presentation = simplePresentationParent.FindChildByName<CardLevelUpPresentation>("CardUpGrade_ver2");
		if (presentation == null)
		{
			GameObject prefab = BundleResources.Load<GameObject>(prefabPath);
			var obj = UnityEngine.Object.Instantiate(prefab, simplePresentationParent.transform);
			// Renaming the clone to the searched name lets a later helper find and reuse this
			// instance instead of spawning another.
			obj.name = "CardUpGrade_ver2";
			presentation = obj.GetOrAddComponent<CardLevelUpPresentation>();
		}



		presentation.Setup(cardName, beforeCardLevel, afterCardLevel, beforeUserLevel, beforeUserValue, rewardExp);
		// With autoPlay false the caller must call StartPresentation itself; until then IsPlaying
		// stays false.
		if (autoPlay)
			StartPresentation();
	}

	public bool IsPlaying { get; private set; }

	public void StartPresentation()
	{
		IsPlaying = true;
		presentation.StartPresentation();
	}

	[Handler]
	void OnHandle(PresentationCompleted msg)
	{
		// SafeEnd runs before the playlist change and onComplete, so PresentationEnd is dispatched
		// before the caller's callback runs.
		SafeEnd();
		SoundModule.ReturnToMenuPlaylist();
		if (onComplete != null)
			onComplete();
	}

	[Handler]
	void OnHandle(PresentationInterrupted msg)
	{
		SafeEnd();
	}

	void SafeEnd()
	{
		// The IsPlaying check turns a second end message into a no-op, as well as one that arrives
		// before StartPresentation, so PresentationEnd is dispatched at most once per start.
		if (IsPlaying)
		{
			IsPlaying = false;
			GameSystem.UnregisterObject(this);

			new PresentationEnd() { MustComplete = mustComplete }.Dispatch();
		}
	}

	public class PresentationCompleted : Melvezo.MessageBase { }
	public class PresentationInterrupted : Melvezo.MessageBase { }
}
