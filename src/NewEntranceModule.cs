/*
 * Plays the PVP entrance cutscene that runs before a duel and then hands control to the duel
 * scene. OnRegistered loads the entrance prefab and finds its VS, curtain, HUD-mover and
 * slot-effect timelines and the tier badges. It binds the scene's HUD and slot objects into those
 * timelines, then hides everything. StartPresentation shows the root and plays the VS timeline.
 * The first of timeline completion or the "SequenceEnd" message runs StartDuelSequence once, which
 * invokes the caller's callback, switches to the game camera and plays the HUD and slot timelines.
 * Slot-effect completion destroys the root and unregisters the module. Timeline messages reach the
 * [Handler] methods by event name.
 */
using System;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using MoreMountains.NiceVibrations;
using ZenviRen;
using ZenviRen.DuelScene;
using ZenviRen.PVPEntranceScene;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public partial class NewEntranceModule : Module
{
	/// <summary>
	/// Callback supplied to StartPresentation; StartDuelSequence invokes it at most once.
	/// </summary>
	private Action startDuel;

	/// <summary>
	/// Set by the first StartDuelSequence call, because both VS completion and the "SequenceEnd"
	/// message call it.
	/// </summary>
	private bool passedDuelSeq;

	private global::ZenviRen.PVPEntranceScene.Tier myTier;

	private global::ZenviRen.PVPEntranceScene.Tier oppTier;

	private Canvas vsCanvas;

	private Canvas curtainCanvas;

	/// <summary>
	/// HUD-mover timeline whose outputs InitHUD binds to the two scene HUD objects.
	/// </summary>
	private PlayableDirector hudDirector;

	/// <summary>
	/// Needs OnRegistered to have run, since it uses root, the cameras and directorHelper set
	/// there.
	/// </summary>
	public void StartPresentation(Action startDuel)
	{
		root.SetActive(value: true);
		// Both cameras are turned off and the entrance camera back on, so it goes through an
		// enable step even if it was already active; the game camera stays off until the duel
		// sequence.
		entranceCamera.SetActive(value: false);
		duelSceneCamera.SetActive(value: false);
		entranceCamera.SetActive(value: true);
		directorHelper.SetOnComplete(StartDuelSequence);
		directorHelper.Play();
		this.startDuel = startDuel;
		// Two haptic pulses, at 0.1 s and 0.6 s after the presentation starts.
		DOVirtualEx.DelayedCallFix(0.1f, delegate
		{
			VibrationModule.VibrateDevice(HapticTypes.Success, VibrationModule.VibrationConfig.Duel);
		});
		DOVirtualEx.DelayedCallFix(0.6f, delegate
		{
			VibrationModule.VibrateDevice(HapticTypes.Success, VibrationModule.VibrationConfig.Duel);
		});
	}

	public override void OnRegistered()
	{
		GameObject gameObject2 = IxmeZa.BundleResources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/PVP_EntranceRoot");
		root = UnityEngine.Object.Instantiate(gameObject2);
		root.name = "EntranceRoot";
		// Moves the new root to the end of its sibling order.
		root.transform.SetAsLastSibling();
		directorHelper = root.FindChildByName<PlayableDirectorHelper>("VS");
		vsCanvas = root.FindChildByName<Canvas>("VS");
		vsCanvas.renderMode = RenderMode.WorldSpace;
		// The VS timeline is paused and the root hidden so nothing plays until StartPresentation.
		directorHelper.Pause();
		root.SetActive(value: false);
		// All of these look up children of root, so they must follow the Instantiate above;
		// InitSlotEffect also registers EndPresentation as the slot timeline's completion.
		InitCurtain();
		InitHUD();
		InitTier();
		InitSlotEffect();
		SoundModule.StopAllAmbience();
	}

	private void StartDuelSequence()
	{
		if (!passedDuelSeq)
		{
			passedDuelSeq = true;
			startDuel?.Invoke();
			entranceCamera.SetActive(value: false);
			duelSceneCamera.SetActive(value: true);
			// The HUD and slot timelines start 0.1 s after the camera switch.
			DOVirtualEx.DelayedCallFix(0.1f, delegate
			{
				PlayHUD();
				PlaySlotEffect();
			});
		}
	}

	private void EndPresentation()
	{
		if (root != null)
		{
			UnityEngine.Object.Destroy(root);
		}
		GameSystem.UnregisterModule(this);
	}

	private void InitCurtain()
	{
		curtainCanvas = root.FindChildByName<Canvas>("Curtain");
		entranceCamera = root.FindChildByName("EntranceCamera");
		// The game camera is found by its global name, not under root.
		duelSceneCamera = GameObjectEx.Find("GameCamera");
	}

	private void InitHUD()
	{
		hudDirector = root.FindChildByName<PlayableDirector>("HUDMover");
		myPlayerHUD = GameObjectEx.Find("HUD_MyPlayer");
		oppPlayerHUD = GameObjectEx.Find("HUD_OpponentPlayer");
		// Counts outputs: the first timeline output is bound to my HUD and every later one to the
		// opponent HUD, so with two outputs index 0 gets my HUD and index 1 the opponent's.
		int num = 0;
		// Unity animation tracks drive an Animator, so each HUD gets one before binding.
		myPlayerHUD.AddComponent<Animator>();
		oppPlayerHUD.AddComponent<Animator>();
		TimelineAsset timelineAsset = (TimelineAsset)hudDirector.playableAsset;
		foreach (PlayableBinding output in ((PlayableAsset)timelineAsset).outputs)
		{
			hudDirector.SetGenericBinding(output.sourceObject, (num++ != 0) ? oppPlayerHUD : myPlayerHUD);
		}
		// Both HUDs stay hidden until PlayHUD.
		myPlayerHUD.SetActive(value: false);
		oppPlayerHUD.SetActive(value: false);
	}

	private void InitTier()
	{
		myLeaderContainer = root.FindChildByName<global::ZenviRen.PVPEntranceScene.LeaderContainer>("MyLeader");
		oppLeaderContainer = root.FindChildByName<global::ZenviRen.PVPEntranceScene.LeaderContainer>("OpponentLeader");
		myTier = root.FindChildByName<global::ZenviRen.PVPEntranceScene.Tier>("VS_MyTier");
		oppTier = root.FindChildByName<global::ZenviRen.PVPEntranceScene.Tier>("VS_OpponentTier");
		DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
		// Without a DuelSceneMainModule the references are kept, but leaders and tiers are left as
		// the prefab has them.
		if (null == duelSceneMainModule)
		{
			return;
		}
		DuelSceneParameter duelSceneParameter = duelSceneMainModule.DuelSceneParameter;
		DuelType duelType = duelSceneMainModule.Duel.DuelType;
		myLeaderContainer.Initialize(duelSceneParameter.MyName, duelSceneMainModule.Battlefield.MyLeader.Name, isMyLeader: true);
		oppLeaderContainer.Initialize(duelSceneParameter.OpponentName, duelSceneMainModule.Battlefield.OpponentLeader.Name, isMyLeader: false);
		if (duelSceneParameter is PVPDuelSceneParameter pVPDuelSceneParameter)
		{
			PVPUserInfo pVPUserInfo;
			PVPUserInfo pVPUserInfo2;
			// Player1 reads its own info from playerA; any other player number reads playerB.
			if (duelSceneMainModule.MyPlayerNo == PlayerNo.Player1)
			{
				pVPUserInfo = pVPDuelSceneParameter.RoomInfo.playerA;
				pVPUserInfo2 = pVPDuelSceneParameter.RoomInfo.playerB;
			}
			else
			{
				pVPUserInfo = pVPDuelSceneParameter.RoomInfo.playerB;
				pVPUserInfo2 = pVPDuelSceneParameter.RoomInfo.playerA;
			}
			// A player with no record gets an empty tier string and score 0.
			ChallengeDuelSceneParameter.TierInfo tierInfo = new ChallengeDuelSceneParameter.TierInfo
			{
				Tier = ((pVPUserInfo.record != null) ? pVPUserInfo.record.tier : string.Empty),
				Score = ((pVPUserInfo.record != null) ? pVPUserInfo.record.tierScore : 0)
			};
			ChallengeDuelSceneParameter.TierInfo tierInfo2 = new ChallengeDuelSceneParameter.TierInfo
			{
				Tier = ((pVPUserInfo2.record != null) ? pVPUserInfo2.record.tier : string.Empty),
				Score = ((pVPUserInfo2.record != null) ? pVPUserInfo2.record.tierScore : 0)
			};
			// Ranking types use the rank badge and LabArena the lab badge; any other duel type
			// hides both tiers.
			switch (duelType)
			{
			case DuelType.RankingPVP:
			case DuelType.RankingPVE:
				myTier.InitializeRankPVP(tierInfo.Tier, tierInfo.Score);
				oppTier.InitializeRankPVP(tierInfo2.Tier, tierInfo2.Score);
				break;
			case DuelType.LabArena:
				myTier.InitializeLabArena(tierInfo.Tier, tierInfo.Score);
				oppTier.InitializeLabArena(tierInfo2.Tier, tierInfo2.Score);
				break;
			default:
				myTier.SetActive(false);
				oppTier.SetActive(false);
				break;
			}
		}
		else
		{
			// Non-PVP duel parameters never show tier badges.
			myTier.SetActive(false);
			oppTier.SetActive(false);
		}
	}

	private void InitSlotEffect()
	{
		slotLayer = GameObjectEx.Find("SlotLayer/Slots");
		slotEffectDirectorHelper = root.FindChildByName<PlayableDirectorHelper>("Fx_Duel_Slot");
		int childCount = slotLayer.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = slotLayer.transform.GetChild(i);
			// Child i goes to binding index i + 1: with three slots, indices 1 to 3 are set and
			// index 0 is left as the timeline has it.
			slotEffectDirectorHelper.SetGenericBinding(i + 1, child.gameObject);
		}
		slotLayer.SetActive(value: false);
		// The slot-effect timeline is the last one played, so its completion ends the
		// presentation.
		slotEffectDirectorHelper.SetOnComplete(EndPresentation);
	}

	private void PlayHUD()
	{
		myPlayerHUD.SetActive(value: true);
		oppPlayerHUD.SetActive(value: true);
		hudDirector.Play();
	}

	private void PlaySlotEffect()
	{
		slotLayer.SetActive(value: true);
		slotEffectDirectorHelper.Play();
	}

	[Handler("SequenceEnd")]
	private void OnTimelineEnd(OnGraphStartMessage msg)
	{
		StartDuelSequence();
	}

	[Handler("PlaySound")]
	private void OnPlaySound(OnGraphStartMessage msg)
	{
		// The returned value is used as a delay before the opponent's speech, with a 1.5 s minimum
		// plus 0.3 s: 0.8 becomes 1.8 s, and 2.0 becomes 2.3 s.
		float num = myLeaderContainer.PlayLeaderEnterSpeech(oppLeaderContainer.LeaderName);
		num = ((1.5f <= num) ? num : 1.5f);
		Sequence obj = DOTween.Sequence();
		DOTweenEx.AppendIntervalFix(obj, num + 0.3f);
		DOTweenEx.AppendCallbackFix(obj, delegate
		{
			oppLeaderContainer.PlayLeaderEnterSpeech(myLeaderContainer.LeaderName);
		});
	}

	[Handler("SwitchCamera")]
	private void SwitchCamera(OnGraphStartMessage msg)
	{
		// The curtain canvas renders through the game camera from here on.
		curtainCanvas.worldCamera = duelSceneCamera.GetComponent<Camera>();
		entranceCamera.SetActive(value: false);
		// The game camera is turned off and on so it goes through an enable step even if already
		// active.
		duelSceneCamera.SetActive(value: false);
		duelSceneCamera.SetActive(value: true);
	}

	[Handler("PlayEffect")]
	private void PlayEffect(OnGraphStartMessage msg)
	{
		// The particle system named by the clip's "ParticleName" entry is looked up globally; if
		// none is found, the name is logged.
		string text = msg.Dictionary["ParticleName"];
		ParticleSystem particleSystem = GameObjectEx.Find<ParticleSystem>(text);
		if (particleSystem != null)
		{
			particleSystem.Play();
		}
		else
		{
			UnityEngine.Debug.Log(text + "를 찾을 수 없습니다.");
		}
	}
}
