/*
 * Runs the client side of a duel scene: it builds the board, hands and HUDs from the duel state,
 * plays an entrance presentation chosen by duel type, turns slot and hand-card input into duel
 * actions, and reacts to the presentation messages the duel logic dispatches. StartDuel or
 * RecoverDuel must run first, because InitializeDuel caches the DuelModule that the Duel property
 * reads, sets MyPlayerNo and sets up the slot-event state machine that later input depends on.
 * Handlers mostly raise markFor flags that Update consumes once per frame. Player actions are
 * checked with DuelModule.IsValidAction before they are queued. Slot input runs through an FSM
 * whose Default, Pushed and Drag states are methods of the same names here.
 */
using Melvezo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZenviRen.Cutscene;
using ZenviRen.PVPEntranceScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.CommonTools;
using ZenviRen.Localization;

using EvtaRel;
using EvtaRel.Duel;
using SELRINOR.Network;
using IxmeZa;
using Sirenix.OdinInspector;

namespace ZenviRen.DuelScene
{
	public partial class DuelSceneMainModule : Module
	{
		//
		//Module
		//
		private DuelModule		duelModule			= null;
		/// <summary>
		/// Fetched in InitializeDuel; the matched-slot handler hands it both players' matched slot
		/// sets so it can redraw the matching lines.
		/// </summary>
		private MatchingLineModule matchingLineModule = null;
		/// <summary>
		/// Fetched in InitializeDuel and given turn data at the end of every DoPhase while the duel
		/// is running; ShowDuelResult unregisters it, and it is null-checked only there.
		/// </summary>
		private TurnMarkerController turnMarkerController = null;

		//
		//Injections
		//
		[Injection] private StartPVEModule			startPVEModule		= null;
		[Injection] private MyPlayerHandModule		myPlayerHand		= null;
		[Injection] private ZenviRen.UI.DetailCardModule		detailCardModule	= null;
		[Injection] private OpponentPlayerHandModule opponentPlayerHand = null;
		[Injection] private BattlefieldModule battlefield = null;
		[Injection] private HistoryModule historyModule = null;
		[Injection] private LeaderInfoPopupModule leaderInfoPopup = null;

		//
		//SceneObjects
		//
		[SceneObject("Back Layers")] private Transform	backLayersTransform	= null;
		[SceneObject("Front Layers")] private Transform frontLayersTransform = null;
		/// <summary>
		/// Loaded lazily by the center-card handler and reused on later calls; the other handlers
		/// that show a detail card load their own local copy instead.
		/// </summary>
		CardView detailcardPrefab = null;
		[SceneObject("GameCamera")] private Camera gameCamera;

		//
		//Fields
		//
		private bool		isRemoveMode		= false;
		/// <summary>
		/// Gates Update and both hand-card handlers; InitializeDuel and Resume set it, Pause clears
		/// it.
		/// </summary>
		private bool		duelStarted			= false;

		//
		// per frame control
		//
		private bool		markForSlotGlowUpdate	= false;
		/// <summary>
		/// Dirty flags: handlers and DoPhase set them, and Update clears each one before running
		/// its refresh, so several requests in one frame cost one refresh. The slot-glow flag above
		/// works differently: UpdateSlotGlow consumes it itself, so slot glow is only recomputed
		/// when the drag target slot changes or a card is released.
		/// </summary>
		private bool		markForHandGlowUpdate	= false;
		private bool		markForAttackButtonUpdate	= false;
		private bool		markForSlotButtonUpdate	= false;

		//
		// about DuelPresentation
		//
		private int			turn	= 0;
		/// <summary>
		/// Mirrors the phase from the last SetPhaseMessage, which can lag Duel.Phase; the end-turn
		/// button check requires both to say MainPhase.
		/// </summary>
		private Phase		phase	= Phase.Invalid;
		/// <summary>
		/// The player whose turn is being presented, written by SetTurnSide; compared with
		/// MyPlayerNo for the end-turn and slot-machine buttons.
		/// </summary>
		private PlayerNo	side	= PlayerNo.None;

		//
		//flags
		//
		private bool		isFinished	= false;
		/// <summary>
		/// Stored by ShowDuelResult and copied into the DuelEndMessage.
		/// </summary>
		private bool		isWin		= false;
		/// <summary>
		/// Set by SetInputBlockMessage and forced on by ShowDuelResult; while set, the slot FSM
		/// gets no Update calls, slot presses are ignored and the leader info button does nothing.
		/// </summary>
		private bool		inputBlock	= false;
		/// <summary>
		/// Second condition for opening the detail card popup from a slot click, next to the
		/// DisableDetailCardPopup duel flag; changed only through
		/// SetDetailCardPopupPermissionMessage.
		/// </summary>
		private bool isDetailCardPopupPermitted = true;

		/// <summary>
		/// InitializeDuel resets and starts it; Pause stops and Resume restarts it without a reset,
		/// so it accumulates only the time the duel was running.
		/// </summary>
		Stopwatch stopwatch = new Stopwatch();

		/// <summary>
		/// The Trial/Challenge entrance sequence, kept so the VS entrance's StartLeaderVoice and
		/// Pause actions can pause and resume it around the leader voice.
		/// </summary>
		private Tween		entranceSequence = null;

		/// <summary>
		/// Created in OnRegistered with the background and front layers, and unregistered first in
		/// OnUnregistering.
		/// </summary>
		BattlefieldEffect battlefieldEffect;

		#region Public Method

		/// <summary>
		/// The recommendation map and the FSM are built here, before OnRegistered or
		/// InitializeDuel, so handlers and InitializeDuel can clear or set them up at once.
		/// </summary>
		public DuelSceneMainModule()
		{
			recommendMatching = new Dictionary<Slot, int>();
			slotEventFSM = new FSM<SlotEventState>();
		}
		

		public OpponentPlayerHandModule OpponentPlayerHand
		{
			get
			{
				return (this.opponentPlayerHand);
			}
		}

		public BattlefieldModule Battlefield
		{
			get
			{
				return this.battlefield;
			}
		}


		public Transform FrontLayersTransform
		{
			get
			{
				return this.frontLayersTransform;
			}
		}

		/// <summary>
		/// Besides blocking input, this makes Update return early, so the presentation scheduler
		/// and holder stop advancing until Resume.
		/// </summary>
		public void Pause()
		{
			this.duelStarted = false;
			this.stopwatch.Stop();
		}

		/// <summary>
		/// Restarts the stopwatch without resetting it, so paused time isn't counted.
		/// </summary>
		public void Resume()
		{
			this.duelStarted = true;
			this.stopwatch.Start();
		}

		/// <summary>
		/// Reads through duelModule, which stays null until InitializeDuel runs, so this property
		/// can't be used before StartDuel or RecoverDuel.
		/// </summary>
		public Duel Duel
		{
			get { return this.duelModule.Duel; }
		}

		/// <summary>
		/// 사용자가 넘긴 최초 듀얼 데이터를 보관
		/// </summary>
		public DuelSceneParameter DuelSceneParameter
		{
			get; private set;
		}

		/// <summary>
		/// 현재 유저의 Player No를 반환합니다.
		/// </summary>
		public PlayerNo MyPlayerNo
		{
			// Set only by InitializeDuel; OpponentPlayerNo is derived from it.
			get;
			private set;
		}

		public PlayerNo OpponentPlayerNo
		{
			get { return this.MyPlayerNo.GetOppositePlayerNo(); }
		}

		public EndTurnButton EndTurnButton
		{
			get	{ return this.endTurnBtn; }
		}

		/// <summary>
		/// Written by DoPhase with the player of each phase being presented.
		/// </summary>
		public PlayerNo CurrentTurnPlayerNo { get; private set; }

		/// <summary>
		/// Cleared whenever the player starts a hand-card drag or presses a slot; the setter is
		/// public, so other code can raise it again.
		/// </summary>
		public bool HasNoInputAfterActionCard { get; set; }
		#endregion

		#region Override

		/// <summary>
		/// Registers the presentation services in a fixed order (holder, scheduler, handlers,
		/// effect pool); OnUnregistering removes them again. Slot and hand glow are flagged so the
		/// first frames draw them.
		/// </summary>
		public override void OnRegistered()
		{
			Presentation.Holder.Register();
			Presentation.Scheduler.Register();
			Presentation.Handlers.Register(null);
			Presentation.EffectPrefabPool.Register();

			this.markForSlotGlowUpdate = true;
			this.markForHandGlowUpdate = true;

			// Orthographic sort mode makes the camera sort transparent objects by distance along
			// its view direction rather than from the camera position.
			this.gameCamera.transparencySortMode = TransparencySortMode.Orthographic;


			battlefieldEffect = new BattlefieldEffect(this.Background, this.frontLayersTransform);
		}

		/// <summary>
		/// Tears down in roughly the reverse order of OnRegistered. The effect pool is unregistered
		/// and then cleaned up, and the gradient texture cache cleared, before
		/// Resources.UnloadUnusedAssets, so that call can free what they held.
		/// </summary>
		public override void OnUnregistering()
		{
			battlefieldEffect.UnregisterSelf();

			Presentation.EffectPrefabPool.Unregister();
			Presentation.EffectPrefabPool.Cleanup();
			GradientEx.ClearTextureCache();

			Resources.UnloadUnusedAssets();

			Presentation.Handlers.Unregister(null);
			Presentation.Holder.Unregister();

			Presentation.Scheduler.Unregister();
			Presentation.Scheduler.Clear();


			slotEventFSM.Cleanup(isSwitchPossibleAtEventCall: false);
		}

        /// <summary>
        /// Input is processed before the hand and button refreshes, so changes made by this frame's
        /// input are shown this frame; the scheduler and holder are advanced last with the frame's
        /// delta time.
        /// </summary>
        public override void Update()
        {
            if (!this.duelStarted)
                return;

            this.UpdateUserInput();

            if (this.markForHandGlowUpdate)
            {
                this.markForHandGlowUpdate = false;
                this.UpdateMyHandState();
            }

            if (this.markForAttackButtonUpdate)
            {
                this.markForAttackButtonUpdate = false;
                this.CheckAndShowEndTurnButton();
            }

            if (this.markForSlotButtonUpdate)
            {
                this.markForSlotButtonUpdate = false;
                this.CheckSlotButton();
            }

            Presentation.Scheduler.Update(UnityEngine.Time.deltaTime);
            Presentation.Holder.Update(UnityEngine.Time.deltaTime);
        }

		#endregion

		#region Core Features
		/// <summary>
		/// InitializeDuel comes first because every branch reads this.Duel. Network duel types
		/// apply the battlefield image when one is given and signal PVPEntranceReady; single-player
		/// types pass their stage data, looked up by StageId, to StartPVEModule; slot-machine types
		/// preload effects and build the card wheels. Every type then gets
		/// InitializeDuelEnterPresentation.
		/// </summary>
		public void StartDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam)
		{
            this.InitializeDuel(myPlayerNo, dsParam);

            switch (this.Duel.DuelType)
            {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.ServerPVE:
				case DuelType.Challenge:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
					{
						if (!dsParam.BattlefieldImage.IsNullOrEmpty())
						{
							this.Background.ChangeBackground(dsParam.BattlefieldImage);
						}
						SoundModule.PlayAnyMainDuelPlaylist();
						// PVP에서는 Presentation Start를 플레이 준비 완료 시점과 연관
						new EntranceMessage.PVPEntranceReady
						{
							DuelStarted = true
						}.Dispatch();
						break;
					}
                case DuelType.PVE:
                    this.startPVEModule.SetupAiPractice(dsParam);
                    break;
				case DuelType.Trial:
					SoundModule.PlayAnyMainDuelPlaylist();
					break;
				case DuelType.CampaignStage:
					var stageData = DB.CampaignStageDataManager.GetStageDataByID(dsParam.StageId);
					this.startPVEModule.SetupCampaign(stageData);
                    break;

				case DuelType.OriginalStory:
					var OriginalstageData = DB.EventModeDataRepository.GetStageData(dsParam.StageId);
					this.startPVEModule.SetupOriginalStory(OriginalstageData);
					break;

				case DuelType.SpecialMission:
					var missionData = DB.SpecialMissionDataManager.GetMissionDataByID(dsParam.StageId);
					this.startPVEModule.SetupSpecialMission(missionData);
					break;

				case DuelType.Infinity:
					var infinitystageData = DB.InfinityModeDataRepository.GetStageData(dsParam.StageId);
					this.startPVEModule.SetupInfinity(infinitystageData);
					if (Background.CutsceneOverlay.IsActive())
						Background.ControlOverlay(0f, 2f);
					break;

                case DuelType.SlotPVE:
					case DuelType.SlotPVP:
					// Both players' decks are merged so combat effects for every card in play are
					// preloaded before the wheels are built; a card present in several copies is
					// requested once per copy.
					List<CardDesc> cardList = new List<CardDesc>();
					cardList.AddRange(duelModule.Duel.GetPlayer(PlayerNo.Player1).GetDeck().Cards);
					cardList.AddRange(duelModule.Duel.GetPlayer(PlayerNo.Player2).GetDeck().Cards);
					foreach(var cardDesc in cardList)
					{
						Presentation.EffectPreload.TryLoadCardCombatEffects(cardDesc.Name);
					}
	               this.InitializeCardWheel();
                    break;

            }
			// Runs for every duel type; it chooses per type whether an entrance is prepared at
			// all.
			this.InitializeDuelEnterPresentation();

		}

		/// <summary>
		/// Rebuilds the scene for a duel already in progress. Unlike StartDuel it gives each
		/// scripted mode's module the recovered scenario before calling the matching Recover
		/// method, and it never prepares an entrance presentation. After the switch it restores the
		/// turn-dependent UI straight from the duel state instead of waiting for phase messages.
		/// </summary>
		public void RecoverDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam, EvtaRel.Duel.Scenario.Scenario scenario)
		{
            this.InitializeDuel(myPlayerNo, dsParam);

			EvtaRel.Duel.DuelType duelType = this.Duel.DuelType;

            switch (duelType)
            {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.ServerPVE:
				case DuelType.Challenge:
				case DuelType.RankingPVE:
                case DuelType.LabArena:
					{
						if (!dsParam.BattlefieldImage.IsNullOrEmpty())
						{
							this.Background.ChangeBackground(dsParam.BattlefieldImage);
						}
						// Uses the fixed default combat playlist, where StartDuel uses
						// PlayAnyMainDuelPlaylist.
						SoundModule.PlayMainDuelPlaylist(SoundModule.ConvertPlaylistEnum(Playlist.CombatDefault));
                        break;
					}

                case DuelType.PVE:
                    {
                      AIPracticeDuelModule aiPracticeDuelModule = Melvezo.GameSystem.FindModule<AIPracticeDuelModule>();
                      aiPracticeDuelModule.Scenario = scenario;
                        this.startPVEModule.RecoverAiPractice(dsParam);
                    }
                    break;

				case DuelType.CampaignStage:
					{
						// This branch expects dsParam to be a CampaignDuelSceneParameter; only its
						// StageId is read.
						var param = dsParam as CampaignDuelSceneParameter;
						StoryDuelModule storyDuelModule = Melvezo.GameSystem.FindModule<StoryDuelModule>();
						storyDuelModule.Scenario = scenario;
						var stageData = DB.CampaignStageDataManager.GetStageDataByID(param.StageId);
                        this.startPVEModule.RecoverCampaign(stageData, dsParam);
                        break;
					}

				case DuelType.OriginalStory:
					{
						EventModeDuelModule eventModeDuelModule = Melvezo.GameSystem.FindModule<EventModeDuelModule>();
						eventModeDuelModule.Scenario = scenario;

						var OriginalstageData = DB.EventModeDataRepository.GetStageData(dsParam.StageId);
						this.startPVEModule.RecoverOriginalStory(OriginalstageData, dsParam);
						break;
					}

				case DuelType.SpecialMission:
					// A hard cast: a parameter of another type throws here instead of reaching the
					// mission lookup.
					var missionParam = (SpecialMissionDuelSceneParameter)dsParam;
					StoryDuelModule storyDuelModule2 = Melvezo.GameSystem.FindModule<StoryDuelModule>();
					storyDuelModule2.Scenario = scenario;
					var missionData = DB.SpecialMissionDataManager.GetMissionDataByID(missionParam.StageId);
					this.startPVEModule.RecoverSpecialMission(missionData, this.OpponentPlayerNo, missionParam);
					break;

				case DuelType.Infinity:
					{
						InfinityDuelModule infinityDuelModule = Melvezo.GameSystem.FindModule<InfinityDuelModule>();
						infinityDuelModule.Scenario = scenario;
						var infinitystageData = DB.InfinityModeDataRepository.GetStageData(dsParam.StageId);
						this.startPVEModule.RecoverInfinity(infinitystageData, dsParam);
					}
					break;

                case DuelType.SlotPVE:
                case DuelType.SlotPVP:
                    this.InitializeCardWheel();
                    break;
            }

			// The DisableTurnSkipButton flag hides the end-turn button entirely.
			if (this.duelModule.Duel.HasFlag(DuelFlag.DisableTurnSkipButton))
			{
				this.SetEndTurnButton(enable: false);
			}

			// On the opponent's turn the camera gradient is turned on (except in slot-machine
			// modes) and the hand is locked. On my turn in MainPhase input is unlocked and the
			// hand and end-turn button are refreshed at once. On my turn in another phase neither
			// branch runs.
			if (this.Duel.TurnSide != myPlayerNo)
			{	// 상대 턴
				var colorGradingCamera = this.gameCamera.GetComponent<ColorGradingCamera>();
				if (colorGradingCamera != null && DuelTypeExtMethod.IsSlotMachineMode(Duel.DuelType) == false)
				{
					colorGradingCamera.EnableGradientColor();
				}

				this.myPlayerHand.IsMyTurnAndPhase = false;
			}
			else if (this.Duel.Phase == Phase.MainPhase)
			{
				this.myPlayerHand.IsMyTurnAndPhase = true;
				new InputLock { Value = false }.Dispatch();
				this.UpdateMyHandState();
				this.CheckAndShowEndTurnButton();
			}

			this.detailCardModule.IsMyPlayerMyMainTurn = this.Duel.TurnSide == MyPlayerNo;

			// Checked after the main-phase branch, so DisableUseHand overrides the unlock
			// dispatched there.
			if (this.duelModule.Duel.HasFlag(DuelFlag.DisableUseHand))
			{
				new InputLock { Value = true }.Dispatch();
			}
		}

		/// <summary>
		/// An observer just returns to the main menu. A player's input is blocked, running
		/// cutscenes are skipped and queued presentation is cleared so nothing queued plays. Then
		/// either the result shot is scheduled, when the duel has already ended, or the duel is
		/// given up.
		/// </summary>
		public void ExitDuel(bool isConcede)
		{
			if (GameSystem.FindModule<ObserverDuelModule>() != null)
			{
				new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
			}
			else
			{
				new ModalModule.EnableInputBlock().Dispatch();

				var cutsceneController = Melvezo.GameSystem.FindModule<CutsceneController>();
				if (cutsceneController != null)
				{
					cutsceneController.SkipAll();
				}

				Presentation.Scheduler.Clear();

				if (this.Duel.IsDuelEnd)
				{
					// The second argument is true when the winner is the local player; isConcede
					// is passed through unchanged.
					Presentation.Scheduler.Add(new ShowDuelResultShot(this.Duel.Winner, this.Duel.Winner == this.Duel.MyPlayerNo, isConcede));
				}
				else
				{
					this.duelModule.GiveUpDuel();
				}
			}
		}

		#region for debug
		/// <summary>
		/// Makes the next slot click send a debug remove-character action for that slot; the Pushed
		/// click handler clears the flag after one use.
		/// </summary>
		public void EnableRemoveMode()
		{
			this.isRemoveMode = true;
		}
		#endregion
		#endregion


		#region Tutorial function
		/// <summary>
		/// 강제 범위 유닛 등장으로, 범위 강제 시, 범위를 ui통해 표시용 함수.
		/// </summary>
		public void UpdateSlotGlowForForceCharacter()
		{
			// Gives every slot without a character MoveTarget glow; occupied slots keep whatever
			// glow they had.
			List<PlayerNo> playerNos = new List<PlayerNo> { PlayerNo.Player1, PlayerNo.Player2 };
			foreach (PlayerNo playerNo in playerNos)
				this.Battlefield.ForEachSlot(slot => {
													if (slot.Character == null)
														slot.SetGlowState(Slot.GlowState.MoveTarget);
		}
				);
		}


		/// <summary>
		/// 강제 지우기 명령 시, 대상을 ui통해 표시용 함수.
		/// </summary>
		public void UpdateSlotGlowForForceRemoveCharacter()
		{
		  // Gives every occupied slot AttackTarget glow; empty slots are left unchanged.
		  this.Battlefield.ForEachSlot( slot => {
				if (slot.Character != null)
					slot.SetGlowState(Slot.GlowState.AttackTarget);
			} );
		}

		/// <summary>
		/// isDirect takes precedence over isEffect; with neither set the HUD uses the simple show.
		/// The leader info button is then shown for the same side when allowed.
		/// </summary>
		public void ShowHUD(bool isOpponent, bool isEffect, bool isDirect = false)
		{
			BattlefieldBoard hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			if (isDirect)
			{
				hud.DirectShow();
			}
			else if (isEffect)
			{
				hud.ShowEffect();
			}
			else
			{
				hud.SimpleShow();
			}

			ShowLeaderInfoButton(isOpponent);
		}

		/// <summary>
		/// Activates the button for the given side and sets its state selector to "Show"; does
		/// nothing when IsShowLeaderInfoButton is false.
		/// </summary>
		public void ShowLeaderInfoButton(bool isOpponent)
		{
			if(IsShowLeaderInfoButton())
			{
				GameObject showLeaderInfoButton = isOpponent ? this.ShowOppoLeaderInfoButton : this.ShowMyLeaderInfoButton;
				showLeaderInfoButton.SetActive(value: true);
				showLeaderInfoButton.GetComponent<UI.StateSelector.StateSelector_V3>().Set("Show");
			}
		}

		/// <summary>
		/// Hides the button when DisableLeaderInfo is set. For campaign stages whose own leader has
		/// no runtime Desc, the own leader's data must have a localized DescKey; if not, and the
		/// opponent also has no Desc, the opponent's data must have one, else the button is hidden.
		/// So with no own description but an opponent Desc present, the result is true. Every other
		/// duel type returns true.
		/// </summary>
		bool IsShowLeaderInfoButton()
		{
			if (Duel.HasFlag(DuelFlag.DisableLeaderInfo))
				return false;

			if (Duel.DuelType == DuelType.CampaignStage && this.Battlefield.MyLeader.Desc.IsNullOrEmpty())
			{
				var leaderData = Data.DB.LeaderDataRepository.Find(this.Battlefield.MyLeader.Name);
				if (leaderData == null)
					return false;

				if (leaderData.DescKey.IsNullOrEmpty() || !DB.LocalizationDataRepository.Contains(leaderData.DescKey))
				{
					if (this.Battlefield.OpponentLeader.Desc.IsNullOrEmpty())
					{
						var oppLeaderData = Data.DB.LeaderDataRepository.Find(this.Battlefield.OpponentLeader.Name);
						if (oppLeaderData == null)
							return false;

						if(oppLeaderData.DescKey.IsNullOrEmpty() || !DB.LocalizationDataRepository.Contains(oppLeaderData.DescKey))
							return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Hides with the effect or the simple hide, and always deactivates that side's leader info
		/// button.
		/// </summary>
		public void HideHUD(bool isOpponent, bool isEffect)
		{
			BattlefieldBoard hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			if (isEffect)
			{
				hud.HideEffect();
			}
			else
			{
				hud.SimpleHide();
			}

			GameObject showLeaderInfoButton = isOpponent ? this.ShowOppoLeaderInfoButton : this.ShowMyLeaderInfoButton;
			showLeaderInfoButton.SetActive(value: false);
		}

		/// <summary>
		/// Hides instantly and also deactivates that side's leader info button.
		/// </summary>
		public void HideDirectHUD(bool isOpponent)
		{
			BattlefieldBoard hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			hud.DirectHide();

			GameObject showLeaderInfoButton = isOpponent ? this.ShowOppoLeaderInfoButton : this.ShowMyLeaderInfoButton;
			showLeaderInfoButton.SetActive(value: false);
		}

		public void ShowLifeGauge(bool isOpponent)
		{
			BattlefieldBoard hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			hud.ShowLifeGauge();
		}
		public void HideLifeGauge(bool isOpponent)
		{
			BattlefieldBoard hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			hud.HideLifeGauge();
		}


		/// <summary>
		/// These four methods only dispatch messages; the hand modules do the work when they handle
		/// them.
		/// </summary>
		public void ShowMyHand()
		{
			new ShowMyHand().Dispatch();
		}

		public void HideMyHand()
		{
			var hideHand = new HideMyHand();
			hideHand.Dispatch();
		}

		public void ShowOpponentHand()
		{
			var msg = new OpponentPlayerHandModule.ShowHandMessage();
			msg.Dispatch();
		}

		public void HideOpponentHand()
		{
			var msg = new OpponentPlayerHandModule.HideHandMessage();
			msg.Dispatch();
		}
		#endregion

		#region Presentation
		#region MainMenu

		/// <summary>
		/// With StageId 100001 the slots show with their effect; with a lower StageId they show
		/// without it; both leave the library and used zone hidden. Any other stage, or a null
		/// parameter, shows the slots without effect plus the library and used zone.
		/// </summary>
		public void ShowBattlefield(CampaignDuelSceneParameter campaignParam)
		{
			if (campaignParam != null && campaignParam.StageId == 100001)
			{
				this.Battlefield.ShowSlots(enableEffect: true);
			}
			else if (campaignParam != null && (campaignParam.StageId <= 100001))
			{
				this.Battlefield.ShowSlots(enableEffect: false);
			}
			else
			{
				this.Battlefield.ShowSlots(enableEffect: false);
				this.Battlefield.ShowLibraryAndUsedZone();
			}

		}
		public void ShowBattlefieldDirectly(bool isEffect)
		{
			this.Battlefield.ShowSlots(isEffect);
		}

		/// <summary>
		/// Only the library zone receives the direct flag; the slots are hidden the same way either
		/// way.
		/// </summary>
		public void HideBattlefield(bool direct)
		{
			this.Battlefield.HideSlots();
			battlefield.HideLibraryAndUsedZone(direct);
		}
		#endregion

		#region Battlefield
		public void ShowLibrary()
		{
			this.Battlefield.ShowLibraryAndUsedZone();
		}

		public void HideLibrary(bool direct)
		{
			this.Battlefield.HideLibraryAndUsedZone(direct);
		}
		#endregion

		public void HideDetailCard()
		{
			if (this.detailCardModule.IsOpen())
			{
				this.detailCardModule.Close();
			}
		}

		public void ShowResourceHud(bool isOpponent)
		{
			var hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			hud.ShowResourceHud();
		}

		public void HideResourceHud(bool isOpponent, bool direct)
		{
			var hud = isOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			hud.HideResourceHud(direct);
		}




		/// <summary>
		/// 듀얼 선공 전 Entrance Presentation 실행 함수
		/// </summary>
		public void ShowDuelStartPresentation(Action startDuel)
		{
			// Each path must lead to startDuel, the caller's callback that begins play. Trial and
			// Challenge invoke it at the end of a tween sequence, SpecialMission and unlisted
			// types invoke it at once, and network duel types pass it to NewEntranceModule, only
			// when that module is found.
			var duelType = this.Duel.DuelType;

			switch (duelType)
			{
				case DuelType.Trial:
				case DuelType.Challenge:
					{
						// Timeline: 0.8 s wait, VS entrance, 2.8 s wait, slots and library with
						// the slot enter effects, 0.5 s wait, both leaders and HUDs, then
						// LeaderAppearDuration before startDuel. So 0.8 + 2.8 + 0.5 = 4.1 s pass
						// before the leader interval, plus any pause the VS entrance's voice
						// actions add.
						var sequence = DG.Tweening.DOTween.Sequence();

						sequence.AppendIntervalFix(0.8f);
						sequence.AppendCallbackFix(() =>
						{
							PlayVSEntrance();
						});
						sequence.AppendIntervalFix(2.8f);	// vs fx str
						sequence.AppendCallbackFix(() =>
						{
							this.Battlefield.ShowSlots(enableEffect: false);
							this.Battlefield.ShowLibraryAndUsedZone();
							this.PlaySlotEnterEffects();

						});
						sequence.AppendIntervalFix(0.5f);
						sequence.AppendCallbackFix(() =>
						{
							this.Battlefield.ShowLeader(isMine: false, isDirect: false);

							this.ShowHUD(isOpponent: false, isEffect: false, isDirect: false);
							this.Battlefield.ShowLeader(isMine: true, isDirect: false);

							this.ShowHUD(isOpponent: true, isEffect: false, isDirect: false);

							if (duelType == DuelType.Challenge)
							{
								// 이지 토너먼트 ( 허들 )
								var objectiveController = Melvezo.GameSystem.FindModule<ObjectiveController>();
								if (objectiveController != null)
								{
									objectiveController.ShowObjectives();
								}
							}
						});
						sequence.AppendIntervalFix(PresentationTimingConstants.LeaderAppearDuration);
						sequence.AppendCallbackFix(() =>
						{
							startDuel?.Invoke();
						});

						// Stored so InitVSEntrance's actions can pause this sequence while the
						// leader voice plays and resume it afterwards.
						entranceSequence = sequence;
						break;
					}

				case DuelType.SpecialMission:
					PlaySlotEnterEffects();
					
					startDuel?.Invoke();
					break;
				case DuelType.RandomPVP:
				case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
					{
						var new_entrance_module = Melvezo.GameSystem.FindModule<NewEntranceModule>();
						if (new_entrance_module != null)
						{
							new_entrance_module.StartPresentation(startDuel);
						}
					}
					break;
				default:
					startDuel?.Invoke();
					break;
			}
		}


		#region RibbonMessage
		public void ShowRibbonMessage(string text, RibbonMessage.Type type = RibbonMessage.Type.RibbonB_1)
		{
			RibbonMessage.Show(text, type);
		}
		#endregion

		#endregion

		#region Turn Control
		/// <summary>
		/// Goes through AddAction, so the action is validated and a waiting cutscene is continued
		/// just as for local input.
		/// </summary>
		[Handler] private void OnHandle(AddActionMessage msg)
		{
			this.AddAction(msg.Action);
		}

		/// <summary>
		/// Runs when a sweep finishes. For the local player, cards marked for discard are sent as
		/// one ReplaceCard action; after the opponent's sweep the hand is locked. The detail card's
		/// turn flag follows the swept player, and an open detail card closes after my sweep.
		/// </summary>
		[Handler] private void OnHandle(SweepDoneMessage msg)
		{
			if (msg.PlayerNo == this.MyPlayerNo)
			{
				if (this.myPlayerHand.GetDiscardIDList().Any())
				{
					this.AddAction(new EvtaRel.Duel.Action.ReplaceCard(this.MyPlayerNo, this.myPlayerHand.GetDiscardIDList()));
				}
			}
			else
			{
				this.myPlayerHand.IsMyTurnAndPhase = false;
			}

			this.detailCardModule.IsMyPlayerMyMainTurn = msg.PlayerNo == MyPlayerNo;

			if (this.detailCardModule.IsOpen() && msg.PlayerNo == this.MyPlayerNo)
			{
				this.detailCardModule.Close();
			}
			new Presentation.UpdateAllOutAttackBtnStatus()
			{
				NeedUpdate = true
			}.Dispatch();
		}

		/// <summary>
		/// Only the local player's card use refreshes the end-turn button and hand glow; both
		/// happen on the next Update.
		/// </summary>
		[Handler] private void OnHandle(UpdateAfterUseCardMessage msg)
		{
			if (msg.PlayerNo == this.MyPlayerNo)
			{
				this.markForAttackButtonUpdate = true;
				this.markForHandGlowUpdate = true;
			}
		}

		/// <summary>
		/// Same effect as the card-use message; public so other code can request the refresh for a
		/// player.
		/// </summary>
		public void UpdateSkipTurnButton(PlayerNo playerNo)
		{
			if (playerNo == this.MyPlayerNo)
			{
				this.markForAttackButtonUpdate = true;
				this.markForHandGlowUpdate = true;
			}
		}

		/// <summary>
		/// Sets the turn side first (camera, speech, ribbon, sound, music), then plays the leader's
		/// turn effect and lights that side's HUD. For my turn the card outline glow follows after
		/// CardOutlineEffectDelay. The turn FX follows after TurnSideEffectDelay. Both delayed
		/// calls sit in the presentation holder.
		/// </summary>
		void PlayTurnSideEffect(PlayerNo playerNo)
		{
			var batlefieldRadar = DB.PresentationDataRepository.Data.BattlefieldRadar;
			this.SetTurnSide(playerNo);

			if (playerNo == this.MyPlayerNo)
			{
				this.battlefield.MyLeader.PlayTurnEffect();
				MyPlayerHUD.SetTurnEffect(true);
				Presentation.Holder.Add(DOVirtualEx.DelayedCallFix(batlefieldRadar.CardOutlineEffectDelay, () =>
				{
					new PlayOutlineGlow().Dispatch();
				}));
			}
			else
			{
				this.battlefield.OpponentLeader.PlayTurnEffect();
				OpponentPlayerHUD.SetTurnEffect(true);
			}

			Presentation.Holder.Add(DOVirtualEx.DelayedCallFix(batlefieldRadar.TurnSideEffectDelay, () =>
			{
				var isMine = playerNo == this.MyPlayerNo;
				var resourceName = isMine ? "Prefabs/FX/fx_my_turn" : "Prefabs/FX/fx_enemy_turn";
				EffectTool.PlayOnce(resourceName, this.backLayersTransform, true, initAction: gobj =>
				{
					// Places the FX directly after the background in the sibling order.
					gobj.transform.SetSiblingIndex(this.Background.transform.GetSiblingIndex() + 1);
				});
			}));
		}

		[Handler] private void OnHandle(SetInputBlockMessage msg)
		{
			this.inputBlock = msg.InputBlock;
		}

		[Handler] private void OnHandler(SetDetailCardPopupPermissionMessage msg)
		{
			this.isDetailCardPopupPermitted = msg.IsDetailCardPopupPermitted;
		}

		[Handler]
		private void OnHandle(UpdateMoveRecommendationMessage msg)
		{
			// Looks up the slot that holds the card; UpdateMoveRecommendation returns at once when
			// no slot or character is found.
			var slot = this.Battlefield.GetSlot(msg.CardId);
			this.UpdateMoveRecommendation(slot);
		}

		/// <summary>
		/// Fills the query's range lists in place and always reports it as handled.
		/// </summary>
		[Handler]
		private bool OnQuery(GetEffectRangeQuery query)
		{
			this.FindEffectRange(query.MainTarget, query.CardDesc.Name, query.CardDesc.CardId, out query.EffectRange, out query.NoEffectRange);
			return true;
		}

		/// <summary>
		/// Fills the query's valid and invalid slot lists in place and always reports it as
		/// handled.
		/// </summary>
		[Handler]
		private bool OnQuery(GetValidSlotQuery query)
		{
			this.GetValidatedSlotList(query.CardID, out query.ValidSlots, out query.InvalidSlots);
			return true;
		}

		[Handler("CardSprite")]
		private void OnCardSpriteDrag(MVUIInputModule.MVUIDrag msg)
		{
			this.CardSpriteDrag(msg.GameObject);
		}

		[Handler]
		private void OnCardSpriteDrag(DragByDetail msg)
		{
			this.CardSpriteDrag(msg.GameObject);
		}

		/// <summary>
		/// Shared by plain drags and drags started from the detail card. Returns early in observe
		/// mode, while input is locked, before the duel starts, or for an unavailable or
		/// discard-marked card. Otherwise it finds the slot under the pointer, records it as
		/// selectedSlot, and refreshes slot glow for the dragged card.
		/// </summary>
		private void CardSpriteDrag(GameObject obj)
		{
            if (this.myPlayerHand.IsObserveMode)
                return;

            if (this.myPlayerHand.IsInputLocked())
				return;

			if (!this.duelStarted)
				return;

			if (obj == null)
				return;

			// Cleared only after the observe, lock, start and null checks pass.
			HasNoInputAfterActionCard = false;

			var cardBehaviour = obj.GetComponentInParent<HandCardBehaviour>();
			if (cardBehaviour == null)
				return;

			var handCard = this.myPlayerHand.GetCard(cardBehaviour.CardId);
			if (handCard == null)
				return;

			if (!handCard.IsAvailable)
				return;

			if (handCard.IsMarkedDiscard)
				return;

			Ray ray = this.gameCamera.ScreenPointToRay(Input.mousePosition);

			// Every hit within 100 units is checked and the last one whose full name contains
			// "Slot" is kept; Physics.RaycastAll doesn't return hits in distance order.
			var raycastHits = Physics.RaycastAll(ray, 100f);
			RaycastHit? slotHit = null;

			foreach(var item in raycastHits)
			{
				if (item.transform.GetFullName().Contains("Slot"))
				{
					slotHit = item;
				}
			}
			

			if ( slotHit != null )
			{
				var transform = ((RaycastHit)slotHit).transform;
				var slot = transform.GetComponentInChildren<Slot>();
				if (slot)
				{
					// Slot glow is flagged only when the hovered slot changes, so UpdateSlotGlow
					// returns early while the pointer stays over the same slot.
					if (this.selectedSlot != slot)
					{
						this.selectedSlot = slot;
						this.markForSlotGlowUpdate = true;
					}

					this.UpdateSlotGlow(handCard);

					return;
				}
			}

			// Leaving every slot clears the selection and flags one refresh, which draws the plain
			// valid/invalid glow.
			if (this.selectedSlot != null)
			{
				this.selectedSlot = null;
				this.markForSlotGlowUpdate = true;
			}

			this.UpdateSlotGlow(handCard);
		}

		/// <summary>
		/// Runs early among handlers. A card that can't be played only gives feedback. For a
		/// playable card it clears glow, needs a selected slot and a valid action, queues the
		/// action, hides the sprite and marks the card as being used.
		/// </summary>
		[Handler("CardSprite", HandlerPriority.Early)]
		void OnCardSpriteUp(MVUIInputModule.MVUIUp msg)
		{
            if (this.myPlayerHand.IsInputLocked())
                return;

			if (this.detailCardModule.IsOpen() || detailCardModule.IsMoveMode() || detailCardModule.IsUseMode())
				return;

			if (msg.GameObject == null)
				return;

			var cardBehaviour = msg.GameObject.GetComponentInParent<HandCardBehaviour>();
			var handCard = this.myPlayerHand.GetCard(cardBehaviour.CardId);

			if (!this.duelStarted)
				return;

			if (handCard == null)
			{
				Melvezo.Trace.Error("해당 핸드카드는 존재하지 않습니다: " + msg.GameObject.transform.GetFullName());
				return;
			}

			var player = this.Duel.GetPlayer(this.Duel.MyPlayerNo);

			if (!handCard.IsAvailable)
			{
                // For an unavailable card, feedback is given only when IsAboveHand holds for it;
                // otherwise the release does nothing.
                if (!this.myPlayerHand.IsAboveHand(handCard.CardId) )
                    return;
                
				// The player adjusts the printed cost; e.g. an adjusted cost of 4 with 3 resources
				// makes the leader say the insufficient-shards line for 2.5 s. If the cost fits,
				// the card is unavailable for some other reason and nothing is shown.
				int cost = player.GetCardCost(handCard.CardCost);

				if (cost > player.ResourceCount)
				{
					var speech = new Leader.LeaderNormalSpeech();
					speech.SpeechType = Leader.SpeechType.InsufficientShards;
					speech.Duration = 2.5f;
					speech.BubbleType = SpeechBubbleType.Talk;
					speech.SpeechTarget = Leader.SpeechTarget.My;
					speech.LeaderName = this.Duel.GetLeader(Duel.MyPlayerNo).Name;
					speech.Dispatch();
				}
				return;
			}

			// Glow is cleared and flagged before the selected-slot check, so a release outside
			// every slot still resets the board highlight.
			this.DisableSlotGlow();

			this.markForSlotGlowUpdate = true;
			SoundModule.PlaySoundGroup("Bf_Card_PutDown");
			if (this.selectedSlot == null)
				return;

			if (!this.myPlayerHand.IsAvailable(handCard.CardId))
				return;

			var action = CreateUseCardAction(handCard, this.selectedSlot);

			// AddAction checks validity again; this earlier check keeps an invalid play from
			// hiding the card and locking input.
			if (!this.duelModule.IsValidAction(action))
				return;

			this.AddAction(action);

			var useCard = new UseCard();
			useCard.CardID = handCard.CardId;
			useCard.Dispatch();
			// The hand sprite is hidden at once; if the duel later rejects the play,
			// RecoverHandCardWhenUseCardActionFailMessage restores the card in the hand.
			msg.GameObject.SetActive(false);

			// Input stays locked after any play except an action card or a player with
			// RecruitUnlimited; DoPhase unlocks it when the next MainPhase is presented.
			if (!(action is EvtaRel.Duel.Action.DuelActionUseActionCard) && !player.HasFlag(PlayerFlag.RecruitUnlimited))
			{
				var inputLock = new InputLock { Value = true };
				inputLock.Dispatch();
			}

			handCard.IsBeingUsed = true;
			this.selectedSlot = null;
		}

		[Handler("ShowLeaderInfo")]
		void OnHandleMyLeaderInfo(MVUIInputModule.MVUIClick msg)
		{
			// Ignored while input is blocked; with DisableLeaderInfo set, nothing opens.
			if (this.inputBlock)
				return;

			if (!Duel.HasFlag(DuelFlag.DisableLeaderInfo))
			{
				bool isOppLeaderSkillUsable = true;

				// The opponent's leader skill is shown as usable unless a special mission's data
				// says otherwise.
				if (this.DuelSceneParameter is SpecialMissionDuelSceneParameter)
					isOppLeaderSkillUsable = (this.DuelSceneParameter as SpecialMissionDuelSceneParameter).MissionData.OpponentLeaderSkillUsable;

				leaderInfoPopup.Show(	this.Battlefield.MyLeader.Name,
										this.DuelSceneParameter.MyName,
										this.Battlefield.MyLeader.Desc,
										this.Battlefield.OpponentLeader.Name,
										this.DuelSceneParameter.OpponentName,
										this.Battlefield.OpponentLeader.Desc,
										isOppLeaderSkillUsable);
			}
		}

		[Handler("LeaderInfoPopup/Close")]
		void OnHandleCloseLeaderInfo(MVUIInputModule.MVUIClick msg)
		{
			this.leaderInfoPopup.Close();
		}

		#endregion

		#region Input Handling
		/// <summary>
		/// Entering SlotDontCare does no work.
		/// </summary>
		[FSM]
		void SlotDontCare(BeginState e)
		{

		}

		/// <summary>
		/// Runs every frame in the Default state through UpdateUserInput. A click that hits no
		/// collider clears all selection visuals and detail-card modes. Then the detail card's mode
		/// decides: use mode plays a non-targeting card at once or repaints target glow every
		/// frame; move mode repaints movement glow and gradients; discard mode sends a one-card
		/// ReplaceCard.
		/// </summary>
		[FSM]
		void Default(Updating e)
		{
			#region Reset
			if (Input.GetMouseButtonDown(0))
			{// 클릭 한 상태인데, 선택 가능 슬롯 아닐경우, 초기화.

				Ray ray = this.gameCamera.ScreenPointToRay(Input.mousePosition);

				// Physics.Raycast is false when nothing lies within the camera's far clip plane,
				// so only clicks on empty space reset.
				if (!Physics.Raycast(ray, this.gameCamera.farClipPlane))
				{
					this.ResetCharacterGlow();
					this.DisableSlotGlow();
					this.DisableGradientAll();
					this.detailCardModule.ResetMode();
					this.charMoveEndSlot = null;
					this.charMoveStartSlot = null;
				}
			}
			#endregion
			if (this.detailCardModule.IsUseMode() && this.myPlayerHand.IsAvailable(this.detailCardModule.GetCardId()))
			{
				#region Use Card
				var cardId = this.detailCardModule.GetCardId();

				// Check Target Slot (Character / Trap)
				if (this.duelModule.IsNonTargetingEventCardUsable(this.MyPlayerNo, cardId))
				{
					var card = this.myPlayerHand.GetCard(this.detailCardModule.GetCardId());
					var nonTargetingAction = CreateUseNonTargettingAction(card);
					// The mode is reset before the action is queued, so the next frame doesn't
					// issue the same card again.
					this.detailCardModule.ResetMode();
					this.AddAction(nonTargetingAction);
				}
				else
				{
					List<Slot> validSlots;
					List<Slot> invalidSlots;
					this.GetValidatedSlotList(cardId, out validSlots, out invalidSlots);
					// Melee and range character cards are recruit cards; their invalid slots use
					// SetCannotTargetWhenRecruit, told whether the slot holds one of my
					// characters, instead of plain CanNotTarget glow.
					bool isRecruitSlot = this.detailCardModule.GetCardType() == EvtaRel.Data.CardType.MeleeCharacterCard ||
											this.detailCardModule.GetCardType() == EvtaRel.Data.CardType.RangeCharacterCard;

					foreach (var validSlot in validSlots)
					{
						validSlot.SetGlowState(Slot.GlowState.MoveTarget);

						if (this.recommendMatching.ContainsKey(validSlot))
						{
							validSlot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
							validSlot.SetRecomendDamage(this.recommendMatching[validSlot]);
						}
						else
						{
							validSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
						}
					}

					foreach (var invalidSlot in invalidSlots)
					{
						if (isRecruitSlot)
						{
							var isSelectSlot = invalidSlot.Character != null && invalidSlot.Character.Card.Owner == this.MyPlayerNo;
							invalidSlot.SetCannotTargetWhenRecruit(isSelectSlot);
						}
						else
						{
							invalidSlot.SetGlowState(Slot.GlowState.CanNotTarget);
						}
					}
				}
				#endregion
			}
			else if (this.detailCardModule.IsMoveMode())
			{
				#region Move Card
				this.SetMovableSlotGlow(this.detailCardModule.GetCardId());

				var centerSlot = this.Battlefield.GetSlot(this.detailCardModule.GetCardId());
				this.SetGradientAll(centerSlot);
				#endregion
			}
			else if (this.detailCardModule.IsDiscardMode())
			{
				var action = new EvtaRel.Duel.Action.ReplaceCard(
					           this.MyPlayerNo, new List<int> { this.detailCardModule.GetCardId() });
				// Skips CutsceneController.Continue, and the mode reset below makes the discard
				// fire once.
				this.AddAction(action, isYieldContinue: false);
				this.detailCardModule.ResetMode();
			}
		}

		[FSM]
		[Handler("Slot")]
		void Default(BeginState e)
		{
			this.charMoveStartSlot = null;
			this.charMoveEndSlot = null;

			this.ResetCharacterGlow();
			this.DisableSlotGlow();
			this.DisableGradientAll();

			if (this.mousePointer)
			{
				this.mousePointer.SetActive(false);
			}
		}

		[FSM]
		[Handler("Slot")]
		void Default(MVUIInputModule.MVUIDown msg)
		{
			// A press on a slot or on a character standing on one; an occupied slot becomes the
			// move start slot before the FSM moves to Pushed.
			if (this.inputBlock)
				return;

			this.HasNoInputAfterActionCard = false;
			// A character's collider can receive the press, so the slot is taken from the
			// Character component when the object has no Slot.
			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null)
				slot = msg.GameObject.GetComponent<Character>().Slot;

			if (slot.Character != null)
			{
				this.charMoveStartSlot = slot;
			}

			this.slotEventFSM.SwitchTo(SlotEventState.Pushed);
		}

		[FSM]
		[Handler("Slot")]
		void Pushed(MVUIInputModule.MVUIClick msg)
		{
			if (this.duelModule == null)
				return;

			if (this.isFinished)
				return;

			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null)
				slot = msg.GameObject.GetComponent<Character>().Slot;

			this.ResetCharacterGlow();
			this.DisableSlotGlow();
			this.DisableGradientAll();

			if (isRemoveMode)
			{
				var action = new EvtaRel.Duel.Action.DuelActionRemoveCharacterDebug(MyPlayerNo, slot.SlotEnum, true);
				isRemoveMode = false; 
				this.AddAction(action);
			}
			else if (detailCardModule.IsUseMode() && myPlayerHand.IsAvailable(detailCardModule.GetCardId()))
			{
				var card = this.myPlayerHand.GetCard(this.detailCardModule.GetCardId());
				var action = CreateUseCardAction(card, slot);
				this.detailCardModule.ResetMode();

				// The mode is already reset, so an invalid play here just cancels the targeting
				// without any action.
				if (this.duelModule.IsValidAction(action))
					this.AddAction(action);
			}
			else if (detailCardModule.IsMoveMode())
			{
				var selectedCharacterSlot = this.Battlefield.GetSlot(this.detailCardModule.GetCardId());
				// Clicking the selected character's own slot sends no move and only leaves move
				// mode.
				if (slot != selectedCharacterSlot)
				{
					var action = new EvtaRel.Duel.Action.DuelActionMoveCharacter(MyPlayerNo, selectedCharacterSlot.SlotEnum, slot.SlotEnum);
					this.AddAction(action);
				}
				this.detailCardModule.ResetMode();
			}
			else if (detailCardModule.IsOpen() == false)
			{
				var character = slot.Character;
				var notice = slot.Notice;
				// The popup needs both the DisableDetailCardPopup flag to be off and permission
				// from SetDetailCardPopupPermissionMessage.
				bool hasDetailCardPopup = duelModule.Duel.HasFlag(DuelFlag.DisableDetailCardPopup) == false && this.isDetailCardPopupPermitted;

				// NOTE : duelModule.Duel.checkDetailPopupCardName 대상 캐릭터 이외는 상세정보를 뛰우지 않습니다. (예 : 2화 캐릭터 체인지 전용)
				if (character != null && !duelModule.Duel.checkDetailPopupCardName.IsNullOrEmpty() && duelModule.Duel.checkDetailPopupCardName != character.Card.Name)
				{
					hasDetailCardPopup = false;
				}

	            if (hasDetailCardPopup)
				{
					if (character != null)
					{ //캐릭터 선택
						var cardDesc = character.Card;
						var isMovable = this.duelModule.IsCharacterMovable(this.MyPlayerNo, slot.SlotEnum);
						// The move option is offered only when the logic says the character can
						// move and the hand is not in observe mode.
						this.detailCardModule.Open(cardDesc, false, isMovable && myPlayerHand.IsObserveMode == false);

						// Prefers HP and attack from the duel logic's entity and falls back to the
						// values shown on the character view.
						var entity = duelModule.FindCharacter(cardDesc.CardId);
						if (entity != null)
						{
							this.detailCardModule.SetParameters(entity.GetHp(), entity.GetAttack());
						}
						else
						{
							this.detailCardModule.SetParameters(character.GetHp(), character.GetAtk());
						}
					}
					else if (notice != null && notice.Card != null)
					{//설치물 선택
						var cardDesc = notice.Card;
						this.detailCardModule.Open(cardDesc, false, isMovable: false);
						// Placed objects show the HP and base attack from their option; without an
						// option the popup keeps the card's own values.
						if (notice.Option != null)
						{
							detailCardModule.SetParameters(notice.Option.Hp, notice.Option.BaseAtk);
						}
					}
				}
			}

			this.slotEventFSM.SwitchTo(SlotEventState.Default);
		}

		[FSM]
		[Handler("Slot")]
		void Pushed(ZenviRen.UI.MVUIMessage.AssistHold msg)
		{
			Slot slot = msg.GameObject.GetComponent<Slot>() ?? msg.GameObject.GetComponent<Character>().Slot;
			if (slot.IsState(Slot.GlowState.SelectedCharacter))
			{
				this.slotEventFSM.SwitchTo(SlotEventState.Default);
				return;
			}

			if (slot.Character != null)
			{
				var cardId = slot.Character.Card.CardId;
				this.SetMovableSlotGlow(cardId);
				this.SetGradientAll(slot);
			}
			this.slotEventFSM.SwitchTo(SlotEventState.Drag);
		}

		[FSM]
		[Handler("Slot")]
		void Pushed(MVUIInputModule.MVUIBeginDrag msg)
		{
			this.detailCardModule.ResetMode();
            Slot slot = msg.GameObject.GetComponent<Slot>() ?? msg.GameObject.GetComponent<Character>().Slot;

			if (slot.PlayerNo != this.MyPlayerNo || slot.IsState(Slot.GlowState.SelectedCharacter))
			{
				this.slotEventFSM.SwitchTo(SlotEventState.Default);
				return;
			}

			if (slot.Character != null)
			{
				var cardId = slot.Character.Card.CardId;
				this.SetMovableSlotGlow(cardId);
				if (this.charMoveStartSlot != null)
				{
					this.SetGradientAll(this.charMoveStartSlot);
				}
				this.UpdateMoveRecommendation(slot);
			}

			this.slotEventFSM.SwitchTo(SlotEventState.Drag);
		}

		[FSM]
		void Drag(BeginState e)
		{
			this.EnablePointer();
		}

		[FSM]
		[Handler("Slot")]
		void Drag(MVUIInputModule.MVUIDrag msg)
		{
			// The pointer follows the drag using the message's origin and delta.
			if (mousePointer)
			{
				mousePointer.UpdatePosition(msg.Origin, msg.Delta);
			}
		}

		[FSM]
		[Handler("Slot")]
		void Drag(MVUIInputModule.MVUIEnter msg)
		{
			if (this.duelModule.Duel.TurnSide != this.MyPlayerNo || this.charMoveStartSlot == null || this.charMoveStartSlot.Character == null)
				return;

			Slot slot = msg.GameObject.GetComponent<Slot>();
			if (slot == null)
				slot = msg.GameObject.GetComponent<Character>().Slot;

			this.charMoveEndSlot = slot;

			var movingCharacter = this.charMoveStartSlot.Character;

			if (this.charMoveStartSlot.SlotEnum != this.charMoveEndSlot.SlotEnum)
			{
				SetMovableSlotGlow(movingCharacter.Card.CardId);
				var charOnEndSlot = this.charMoveEndSlot.Character;

				this.charMoveStartSlot.SetGlowState(Slot.GlowState.SelectedCharacter);

				var startSlotNeighbors = this.GetMovableSlotList(this.charMoveStartSlot.SlotEnum);
				// An unreachable target only gets an Unreachable gradient on its visible occupant;
				// no arrow or focus glow is drawn.
				if (!startSlotNeighbors.Contains(this.charMoveEndSlot))
				{
					if (charOnEndSlot && charOnEndSlot.IsAppear)
					{
						charOnEndSlot.Gradient.TurnOn(Character.GradientType.Unreachable);
					}
					return;
				}

				var toSlot = charMoveEndSlot;

				// The arrow's direction depends on whether the moving side is Player1.
				toSlot.SetArrowState(charMoveStartSlot.SlotEnum, charMoveEndSlot.SlotEnum, (charMoveStartSlot.PlayerNo == PlayerNo.Player1));
				// A neutral slot is focused; an enemy slot also gives its visible occupant the
				// Attackable gradient; my own slot gets only the arrow.
				if (toSlot.PlayerNo == PlayerNo.Neutral)
				{
					toSlot.SetGlowState(Slot.GlowState.FocusedTarget);
				}
				else if (toSlot.PlayerNo != charMoveStartSlot.PlayerNo)
				{

					if (charOnEndSlot && charOnEndSlot.IsAppear)
					{
						charOnEndSlot.Gradient.TurnOn(Character.GradientType.Attackable);
					}
					toSlot.SetGlowState(Slot.GlowState.FocusedTarget);
				}

				SoundModule.PlaySoundGroup("Bf_Stage_CharDrag");
			}
			else
			{
				SetMovableSlotGlow(movingCharacter.Card.CardId);
			}
		}

		[FSM]
		[Handler("Slot")]
		void Drag(MVUIInputModule.MVUIExit msg)
		{
			if (this.charMoveStartSlot)
			{
				Ray ray = this.gameCamera.ScreenPointToRay(Input.mousePosition);

				Slot endSlot = null;
				var raycastHits = Physics.RaycastAll(ray, 100f);
				foreach (var item in raycastHits)
				{
					if (item.transform.GetFullName().Contains("Slot"))
					{
						endSlot = item.transform.GetComponent<Slot>();
						break;
					}
				}

				var character = this.charMoveStartSlot.Character;

				if (endSlot == null || endSlot.SlotEnum == this.charMoveStartSlot.SlotEnum)
				{
					this.SetGradientAll(this.charMoveStartSlot);
					if (!character)
					{
						this.DisableSlotGlow();
					}
				}

				if (character)
				{
					this.SetMovableSlotGlow(character.Card.CardId);
				}
			}
			this.charMoveEndSlot = null;
		}

		[FSM]
		[Handler("Slot")]
		void Drag(MVUIInputModule.MVUIUp msg)
		{
			if (this.charMoveStartSlot != null && this.charMoveEndSlot != null && this.charMoveStartSlot != this.charMoveEndSlot)
			{
				var action = new EvtaRel.Duel.Action.DuelActionMoveCharacter(MyPlayerNo, this.charMoveStartSlot.SlotEnum, this.charMoveEndSlot.SlotEnum);
				this.AddAction(action);
			}

			this.slotEventFSM.SwitchTo(SlotEventState.Default);
		}
		#endregion

		#region PlayerPresentation
		[Handler] private void OnHandle(Presentation.HideAllInfoWindow msg)
		{
			this.leaderInfoPopup.Close();
			if (this.detailCardModule.IsOpen())
				this.detailCardModule.Close();
		}

		/// <summary>
		/// The button is disabled only when the end-main-phase action is accepted, so a rejected
		/// click leaves it usable; the click sound plays either way. The action goes straight to
		/// DuelModule, skipping AddAction's cutscene continue.
		/// </summary>
		[Handler("Front UI Layer/EndTurnButton")]
		void OnEndTurnClicked(MVUIInputModule.MVUIClick msg)
		{
			var action = new EvtaRel.Duel.Action.DuelActionEndMainPhase(this.MyPlayerNo, false);
			if (this.duelModule.IsValidAction(action))
			{
				this.duelModule.AddDuelAction(action);
				this.endTurnBtn.Interactable = false;
			}
			SoundModule.PlayUISound(UISound.Click);
		}

		/// <summary>
		/// Sends StopSlotMachine with the mirrored phase and disables the button only when the
		/// action is valid.
		/// </summary>
		[Handler("Front UI Layer/SlotMachineButton")]
		private void OnSlotMachineClicked(MVUIInputModule.MVUIClick msg)
		{
			var action = new EvtaRel.Duel.Action.StopSlotMachine(this.MyPlayerNo, phase, 0, 0);
			if (this.duelModule.IsValidAction(action))
			{
				this.duelModule.AddDuelAction(action);
				this.slotMachineButton.Interactable = false;
			}
			SoundModule.PlayUISound(UISound.Click);
		}

		//Start Pre
		[Handler] private void OnHandle(Presentation.SweepBattlefieldMessage msg)
		{
			// Schedules the row-by-row sweep of the board. Player1 sweeps from row 0 up and
			// Player2 from the last row down. E.g. with Row 4 and Interval 0.1, Player2's row 0
			// fires at 0.3 s and row 3 at 0 s, and SweepDoneMessage follows at 0.4 s. With
			// DisableTurnAnnouncement set nothing is dispatched, not even SweepDoneMessage.
			if (this.Duel.HasFlag(DuelFlag.DisableTurnAnnouncement))
				return;

			var interval = DB.PresentationDataRepository.Data.BattlefieldRadar.Interval;
			var player = msg.Player;
			var slotEnumResourcePair = msg.SlotEnumResourcePair;
			// Slot-machine duels sweep only two rows, but the done message is still timed with the
			// full Row count.
			var height = Duel.DuelType == DuelType.SlotPVE || Duel.DuelType == DuelType.SlotPVP ? 2 : EvtaRel.Duel.Battlefield.Row;
			for (int height_inc = 0; height_inc < height; height_inc++)
			{
				var slots = this.Duel.Battlefield.GetLineSlots(height_inc);
				foreach (var slot in slots)
				{
					// Slots missing from the resource map report zero resources.
					int resourceCount = 0;
					if (slotEnumResourcePair.ContainsKey(slot.SlotEnum))
						resourceCount = slotEnumResourcePair[slot.SlotEnum];

					BattlefieldModule.SweepMessage evt = new BattlefieldModule.SweepMessage
					{
						PlayerNo = player,
						SlotEnum = slot.SlotEnum,
						ResourceCount = resourceCount
					};

					// Only Player1 and Player2 get slot messages; any other player value still
					// gets the done message.
					if (player == PlayerNo.Player1)
					{
						evt.DelayedDispatch(height_inc * interval);
					}
					else if (player == PlayerNo.Player2)
					{
						evt.DelayedDispatch((EvtaRel.Duel.Battlefield.Row - height_inc - 1) * interval);
					}
				}
			}

			DuelSceneMainModule.SweepDoneMessage done_evt = new SweepDoneMessage
			{
				PlayerNo = player
			};
			done_evt.DelayedDispatch(EvtaRel.Duel.Battlefield.Row * interval);
		}
		//End Pre

		[Handler] private void OnHandle(Presentation.SetTurnSideMessage msg)
		{
		}
		/// <summary>
		/// The camera gradient switches off for my turn and on for the opponent's. side is stored
		/// before the announcement flag check, so it stays current even when speech, ribbon, sound
		/// and music are skipped.
		/// </summary>
		private void SetTurnSide(PlayerNo playerNo)
		{
			var colorGradingCamera = this.gameCamera.GetComponent<ColorGradingCamera>();

			if (colorGradingCamera != null)
			{
				if (playerNo == this.MyPlayerNo)
					colorGradingCamera.DisableGradientColor();
				else if (playerNo == this.OpponentPlayerNo)
					colorGradingCamera.EnableGradientColor();
			}

			this.side = playerNo;

			if (Duel.HasFlag(DuelFlag.DisableTurnAnnouncement))
				return;

			var speech = new Leader.LeaderNormalSpeech();
			speech.SpeechType = Leader.SpeechType.StartOfTurn;
			speech.Duration = 2.5f;
			speech.BubbleType = SpeechBubbleType.Talk;
			speech.SpeechTarget = playerNo == this.MyPlayerNo ? Leader.SpeechTarget.My : Leader.SpeechTarget.Opp;
			speech.LeaderName = (playerNo != this.MyPlayerNo) ? this.battlefield.OpponentLeader.Name : this.battlefield.MyLeader.Name;
			speech.Dispatch();

			// The turn ribbon appears only when the InformationRibbons feature is enabled.
			bool isEnabledInformationRibbons = FeatureMatrix.Get("InformationRibbons") == FeatureOption.Enable;

			if(isEnabledInformationRibbons)
			{
				var text = (playerNo != this.MyPlayerNo) ? @"Text/Ribbon/OppenentsTurn" : @"Text/Ribbon/YourTurn";
				var type = (playerNo == this.MyPlayerNo) ? RibbonMessage.Type.RibbonB_1 : RibbonMessage.Type.RibbonB_2;
				text = DB.LocalizationDataRepository.TranslateText(text);
				ShowRibbonMessage(text, type);
			}

			var sound = (playerNo != this.MyPlayerNo) ? "Bf_System_OpponentTurn" : "Bf_System_MyTurn";
			SoundModule.PlaySoundGroup(sound);

			// Runs on every announced turn change, so the playlist follows the current HP balance.
			this.SelectMusic();
		}

		[Handler] private void OnHandle(Presentation.SetPhaseMessage msg)
		{
			// The mirrored phase is stored before DoPhase, which switches on it.
			this.phase = msg.PhaseToSet;

			// In PVP duels entering MainPhase also notifies the room asynchronously with the
			// logic's turn number.
			if (this.phase == Phase.MainPhase && DuelTypeExtMethod.IsPvp(this.Duel.DuelType))
			{
				var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
				rpcModule.PVPRoom.BeginPlayerTurnAsync(this.Duel.Turn, ret =>
				{

				}, error =>
				{

				});
			}

			string turnPhaseLog = "TURN " + this.turn + " - " + msg.Player + " - " + msg.PhaseToSet;
			if (EvtaRel.Duel.DuelTypeExtMethod.IsPvp(this.Duel.DuelType) == false)
			{
				// The campaign turn counts from 1 at CampaignStartTurn; e.g. Turn 7 with a start
				// turn of 5 logs CampaignTurn 3.
				turnPhaseLog += (", CampaignStep : " + this.Duel.CampaignStep + ", CampaignTurn : " + ((this.Duel.Turn - this.Duel.CampaignStartTurn) + 1));
			}
			UnityEngine.Debug.Log(turnPhaseLog);
				
			this.DoPhase(msg.Player);

			EvtaRel.Phase nextPhase = this.duelModule.Duel.GetNextPhase(msg.PhaseToSet);
			bool isAutoStartPhase = this.duelModule.Duel.IsAutoStartPhase(nextPhase);
			// Outside PVP, when the next phase starts automatically, the current phase is ended at
			// once through EndPhase.
			if (isAutoStartPhase && DuelTypeExtMethod.IsPvp(this.Duel.DuelType) == false)
			{
				this.EndPhase(msg.Player);
			}
		}

		[Handler] private void OnHandle(Presentation.ShowMissionMessage msg)
		{
			// Missions without a stage number text use the B_2 ribbon; with one they use C_1.
			if (msg.StageNumberText.IsNullOrEmpty())
			{
				this.ShowRibbonMessage(text: msg.MissionText, type: RibbonMessage.Type.RibbonB_2);
			}
			else
			{
				this.ShowRibbonMessage(text: msg.MissionText, type: RibbonMessage.Type.RibbonC_1);
			}
		}

		[Handler] private void OnHandle(Presentation.ShowBattleLog msg)
		{
			ShowRibbonMessage(msg.BattleLogText, RibbonMessage.Type.BattleLog_1);
		}

		[Handler] private void OnHandle(Presentation.ShowRibbonMessage msg)
		{
			ShowRibbonMessage(msg.Message, msg.Type);
		}

		[Handler] private void OnHandle(Presentation.SetDuelFlagMessage msg)
		{
			// Only these four flags are turned into hand messages here; other flags are ignored by
			// this handler.
			switch (msg.DuelFlag)
			{
				case DuelFlag.DisableUseHand:
					new InputLock { Value = msg.Value }.Dispatch();
					break;

				case DuelFlag.DisableCardReplace:
					new DisableReplace { Value = msg.Value }.Dispatch();
					break;

				case DuelFlag.DisableCardSwap:
					new DisableSwap { Value = msg.Value }.Dispatch();
					break;

				case DuelFlag.DisableCardMark:
					new DisableMark { Value = msg.Value }.Dispatch();
					break;
			}
		}

		/// <summary>
		/// A coroutine: a disconnected main UI is reloaded additively and reconnected before going
		/// on. The opponent's shown cards are recorded as seen, and a replay is saved when the
		/// SaveObserveData config flag is set. Observers return to the main menu; players finish
		/// the duel through DuelModule, which calls ShowDuelResult on success.
		/// </summary>
		[Handler] private IEnumerator OnHandle(Presentation.ShowDuelResultMessage msg)
		{
			var mainUIModule = GameSystem.FindModule<MainUIModule>();
			if (mainUIModule.IsDisconnected)
			{
				AssetBundle.AssetBundleManager.LoadScene("MainUI", isAddictive: true);

				yield return WaitFor.Message<MVSceneLoadModule.LoadCompleted>("MainUI");
				UnityEngine.Debug.Log("MainUI reload complete");
				mainUIModule.Reconnect();
			}

			var cardModule = GameSystem.FindModule<CardModule>();
			var opponentPlayer = this.Duel.OpponentPlayer;
			var seenCards = new List<string>();
			seenCards.AddRange(opponentPlayer.ShowedCardRecords.Keys);
			cardModule.AddSeenCard(seenCards, null);

			if (Melvezo.GameSystem.Config.GetBool("SaveObserveData", defaultValue: false))
			{
				var duelSceneParameter = GameSystem.FindModule<DuelSceneMainModule>().DuelSceneParameter;
				DuelSnapshot.SaveReplayDuel(duelSceneParameter);
			}

			if (GameSystem.FindModule<ObserverDuelModule>() != null)
			{
				new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
			}
			else
			{
				this.duelModule.Finish(msg.Result, () =>
				{
					this.ShowDuelResult(msg.Result == PVPResult.Win);
				},
				() =>
				{
					Melvezo.Trace.Error("(Network)DuelModule.Finish() Failed");
				});
			}

		}

		/// <summary>
		/// Removes one card without the discard presentation.
		/// </summary>
		[Handler] private void OnHandle(Presentation.DiscardMyCardMessage msg)
		{
			int playerTargetCardId = msg.CardIdToDiscard;

			var rmCard = new RemoveCard();
			rmCard.CardID = playerTargetCardId;
			rmCard.IsDiscard = false;
			rmCard.Dispatch();
		}

		/// <summary>
		/// Removals are staggered by the hand's discard gap and rearranging waits one more gap.
		/// E.g. 3 cards with a 0.2 s gap remove at 0, 0.2 and 0.4 s and rearrange at (3 + 1) × 0.2
		/// = 0.8 s. IsMultiple is true only when more than one card is discarded.
		/// </summary>
		[Handler] private void OnHandle(Presentation.DiscardMyCardsMessage msg)
		{
			float intervalTime = DB.PresentationDataRepository.Data.PlayerHand.DiscardMyHandCardGap;
			List<EvtaRel.CardDesc> cardsToDiscard = msg.CardsToDiscard;

			for (int i = 0; i < cardsToDiscard.Count; i++)
			{
				RemoveCard rmCard = new RemoveCard();
				rmCard.CardID = cardsToDiscard[i].CardId;
				rmCard.IsDiscard = true;
				rmCard.IsMultiple = cardsToDiscard.Count > 1;

				rmCard.DelayedDispatch(i * intervalTime);
			}
			new RearrangeCards().DelayedDispatch((cardsToDiscard.Count + 1) * intervalTime);
		}

		/// <summary>
		/// Shows a detail card over the hand layer: fade in, wait, fade out, then destroy. The
		/// tween is held by the presentation holder.
		/// </summary>
		[Handler] private void OnHandle(Presentation.ShowCenterCardMessage msg)
		{
			float fadeInDuration = DB.PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
			float fadeOutDuration = DB.PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
			float waitDuration = DB.PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;

			var cardData = DB.CardDataRepository.GetCardData(msg.CardToShow);

			if(detailcardPrefab == null)
			{
				detailcardPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Detail");
			}

			var instance = UnityEngine.Object.Instantiate(
										 detailcardPrefab,
										 this.myPlayerHand.Layer);
			instance.Set(cardData, msg.CardToShow.Level);

			if(msg.Option != null && instance is CardViewDetailLayout)
			{
				((CardViewDetailLayout)instance).ChangeParameters(msg.Option.Hp, msg.Option.BaseAtk);
			}

			// When the card text is hidden the instance must be a CardViewDetailLayout; this cast
			// is unchecked, unlike the option branch above.
			if(!msg.ShowCardText)
			{
				((CardViewDetailLayout)instance).HideCardText();
			}

			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;

			var parentCanvas = this.myPlayerHand.Layer.GetComponent<Canvas>();
			var parentTransform = instance.GetComponent<RectTransform>();
			// Scales the card to half the canvas height; e.g. a 1080-high canvas and a 540-high
			// card give scale 1, a 900-high card gives 0.6. The card is then raised by a sixteenth
			// of the screen height, 67.5 units at a 1080 screen.
			float scale = parentCanvas.GetSize().y * 0.5f / parentTransform.sizeDelta.y;
			instance.transform.localScale = Vector3.one * scale;
			instance.transform.localPosition += (Vector3.up * Screen.height / 16);

			var canvGroup = instance.GetOrAddComponent<CanvasGroup>();
			canvGroup.alpha = 0;

			var sequence = DOTween.Sequence();
			sequence.Append(canvGroup.DOFade(1.0f, fadeInDuration));
			sequence.AppendIntervalFix(waitDuration);
			sequence.Append(canvGroup.DOFade(0.0f, fadeOutDuration));
			sequence.OnComplete(() => { UnityEngine.Object.Destroy(instance.gameObject); });
			Presentation.Holder.Add(sequence);
		}

		/// <summary>
		/// Shows the presentation time scale on a "CurrentSpeed" text object when one exists in the
		/// scene.
		/// </summary>
		[Handler] private void OnHandle(Presentation.PresentationChangeTimeScaleMessage msg)
		{
			var go = GameObject.Find("CurrentSpeed");
			if (go)
			{
				go.GetComponent<Text>().CheckDefaultFont().text = string.Format("Current Speed : x{0}", msg.TimeScale);
			}
		}

		/// <summary>
		/// Only campaign and original-story duels open a start popup, keyed by the duel's StageID.
		/// </summary>
		[Handler] private void OnHandle(Presentation.ShowMissionStartPopupMessage msg)
		{
			if (this.Duel.DuelType == DuelType.CampaignStage)
			{
				new ModalModule.OpenCampaignStartMessage { StageID = this.Duel.StageID }.Dispatch();
			}
			else if (this.Duel.DuelType == DuelType.OriginalStory)
			{
				new ModalModule.OpenEventModeStartMessage { StageID = this.Duel.StageID }.Dispatch();
			}
		}

		[Handler]
		private void OnHandle(Presentation.ShowCoinTossMessage msg)
		{
			// The first/second ribbon is skipped when turn announcements are disabled, but the
			// history module's duel start is recorded either way.
			if (!this.Duel.Flags.Contains(DuelFlag.DisableTurnAnnouncement))
			{
				var text = (msg.FirstPlayerNo != this.MyPlayerNo) ? @"Text/Ribbon/SecondToGo" : @"Text/Ribbon/FirstToGo";
				text = DB.LocalizationDataRepository.TranslateText(text);
				ShowRibbonMessage(text, RibbonMessage.Type.RibbonB_1);
			}

			this.historyModule.DuelStart();
		}

		[Handler] private void OnHandle(Presentation.SetTurnMessage msg)
		{
			this.turn = msg.Turn;
		}

		[Handler] private void OnHandle(Presentation.SetGlowMatchedSlotMessage msg)
		{
			HashSet<SlotEnum> mineMatched;
			HashSet<SlotEnum> oppMatched;
			bool isMyDanger = false;
			bool isOppDanger = false;

			if (this.MyPlayerNo == PlayerNo.Player1)
			{
				mineMatched = msg.P1Matched;
				oppMatched = msg.P2Matched;
				isMyDanger = msg.P1Danger;
				isOppDanger = msg.P2Danger;
			}
			else
			{
				mineMatched = msg.P2Matched;
				oppMatched = msg.P1Matched;
				isMyDanger = msg.P2Danger;
				isOppDanger = msg.P1Danger;
			}

			this.battlefield.ForEachSlot(slot =>
			{
				var character = slot.Character;
				if (character != null)
				{
					var slotEnum = slot.SlotEnum;
					if (mineMatched.Contains(slotEnum) && isOppDanger == true)
					{
						character.SetDangerEffect(isMyCharacter: true);
					}
					else if (oppMatched.Contains(slotEnum) && isMyDanger == true)
					{
						character.SetDangerEffect(isMyCharacter: false);
					}
					else
					{
						character.StopDangerEffect();
					}
				}
			});

			this.matchingLineModule.UpdateMatchingLines(mineMatched, oppMatched);

			new Presentation.UpdateAllOutAttackBtnStatus()
			{
				NeedUpdate = true
			}.Dispatch();
		}

		/// <summary>
		/// Same as HideHUD, driven by a presentation message.
		/// </summary>
		[Handler] private void OnHandle(Presentation.HideHUDMessage msg)
		{
			BattlefieldBoard hud = msg.IsOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			if (msg.IsEffect)
			{
				hud.HideEffect();
			}
			else
			{
				hud.SimpleHide();
			}

			GameObject showLeaderInfoButton = msg.IsOpponent ? this.ShowOppoLeaderInfoButton : this.ShowMyLeaderInfoButton;
			showLeaderInfoButton.SetActive(value: false);
		}

		/// <summary>
		/// Same as ShowHUD without the direct option.
		/// </summary>
		[Handler] private void OnHandle(Presentation.ShowHUDMessage msg)
		{
			BattlefieldBoard hud = msg.IsOpponent ? this.OpponentPlayerHUD : this.MyPlayerHUD;
			if (msg.IsEffect)
			{
				hud.ShowEffect();
			}
			else
			{
				hud.SimpleShow();
			}

			ShowLeaderInfoButton(msg.IsOpponent);
		}

		[Handler] private void OnHandle(Presentation.UpdateAllOutAttackBtnStatus msg)
		{
		}

		[Handler]
		private void OnHandle(Presentation.ChangeBackGroundImgMessage msg)
		{
			this.Background.ChangeBackground(msg.BgName);
			// Renders right away so the new background is visible without waiting for its next
			// render.
			this.Background.RenderNow();
		}
		[Handler] private void OnHandle(Presentation.HideAllPopUpUIMessage msg)
		{
		}

		[Handler] private void OnHandle(Presentation.RestartDuelMessage msg)
		{
			// Starts the duel again through DuelModule; the scene setup here isn't rerun.
			this.duelModule.StartDuel();
		}

		//카드를 냈지만, 서버에서 튕겨낸 경우, Hand에서 불투명하게 되는 과정을 복구
		[Handler] private void OnHandle(Presentation.RecoverHandCardWhenUseCardActionFailMessage msg)
		{
			if (msg.Player == MyPlayerNo)
			{
				myPlayerHand.RecoverHandCardOnFailure(msg.Card);
			}
		}
		[Handler] private void OnHandle(Presentation.ChangeLeaderMessage msg)
		{
			ShowLeaderInfoButton(msg.IsOpponent);
		}
		/// <summary>
		/// Clears isFinished so the once-only guard in ShowDuelResult lets the result flow run even
		/// after an earlier result.
		/// </summary>
		[Handler] private void OnHandle(Presentation.ShowDuelResultSceneWhenTimeOutLose msg)
		{
			this.isFinished = false;
			this.ShowDuelResult(msg.IsWin);
		}

		/// <summary>
		/// A detail card appears above center, slides to y -30 while fading in, then drops off
		/// screen while flipping 180° on Y. On completion a clone of the library's bottom card
		/// takes its place and flies into the library, and both temporary objects are destroyed.
		/// </summary>
		[Handler] private void OnHandle(Presentation.AddCardToLibraryFromUsedZoneMessage msg)
		{
			float fadeInDuration = DB.PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
			float waitDuration = DB.PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;
			float returnDuration = PresentationTimingConstants.FlipCardDuration;
			float addingDuration = PresentationTimingConstants.AddCardToLibraryFromUsedZoneDuration;

			Library library = GameSystem.FindModule<BattlefieldModule>().MyLibrary;

			Transform libararyHome = library.GetBottomTransform();

			var playerHandData = DB.PresentationDataRepository.Data.PlayerHand;
			float duration = playerHandData.ToLibraryMoveDuration;
			float rotateDuration = playerHandData.ToLibraryRotateDuration;
			Ease moveEase = playerHandData.ToLibraryMoveEase;
			Ease rotateEase = playerHandData.ToLibraryRotateEase;
			Ease scaleEase = playerHandData.ToLibraryScaleEase;

			var detailcardPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Detail");

			var cardData = DB.CardDataRepository.GetCardData(msg.CardToShow);

			var instance = UnityEngine.Object.Instantiate(detailcardPrefab, this.myPlayerHand.Layer);
			instance.Set(cardData, msg.CardToShow.Level);

			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;

			var parentCanvas = this.myPlayerHand.Layer.GetComponent<Canvas>();
			var parentTransform = instance.GetComponent<RectTransform>();
			float scale = parentCanvas.GetSize().y * 0.5f / parentTransform.sizeDelta.y;
			instance.transform.localScale = Vector3.one * scale;
			// The start is 30 units higher than the center-card position, so the first move to -30
			// gives a downward slide.
			instance.transform.localPosition += (Vector3.up * (Screen.height / 16f + 30f));

			var canvGroup = instance.GetOrAddComponent<CanvasGroup>();
			canvGroup.alpha = 0;

			var sequence = DOTween.Sequence();
			sequence.Append(instance.transform.DOLocalMoveY(-30, waitDuration));
			sequence.Join(canvGroup.DOFade(1.0f, fadeInDuration));
			sequence.Append(instance.transform.DOLocalMoveY(-Screen.height, addingDuration).SetEase(moveEase));
			sequence.Join(instance.transform.DOLocalRotate(new Vector3(x: 0.0f, y: 180, z: 0.0f), returnDuration));
			sequence.OnComplete(() =>
			{ //라이브러리에 추가.

				// The clone copies the card's world position and rotation, then is parented under
				// the library's bottom card as its first child before it tweens onto that card's
				// pose.
				Transform libraryCard = UnityEngine.Object.Instantiate(libararyHome, instance.transform.parent);
				libraryCard.position = instance.transform.position;
				libraryCard.rotation = instance.transform.rotation;

				libraryCard.SetParent(libararyHome.transform);
				libraryCard.SetAsFirstSibling();

				UnityEngine.Object.Destroy(instance.gameObject);

				var librarySequence = DOTween.Sequence();
				librarySequence.Join(libraryCard.DOMove(libararyHome.position, duration).SetEase(moveEase));
				librarySequence.Join(libraryCard.DORotate(libararyHome.rotation.eulerAngles, rotateDuration).SetEase(rotateEase));
				librarySequence.Join(libraryCard.DOScale(libararyHome.localScale, duration).SetEase(scaleEase));
				librarySequence.OnComplete(() => { UnityEngine.Object.Destroy(libraryCard.gameObject); });

				Presentation.Holder.Add(librarySequence);
			});

			Presentation.Holder.Add(sequence);

		}

		[Handler] private void OnHandle(Presentation.DebugOutMessage msg)
		{
			UnityEngine.Debug.LogWarning(string.Format("DebugOutScript - {0}", msg.DebugString));
		}

		#endregion

		/// <summary>
		/// 영향권을 찾는다.
		/// </summary>
		/// <param name="mainTarget">기준이 되는 슬롯 -> 버프 :: 캐릭터 / 즉발 :: 범위 센터</param>
		/// <param name="effectRange">영향권</param>
		private void FindEffectRange(SlotEnum mainTarget, string cardname, int cardId, out List<Slot> effectRange, out List<Slot> noEffectRange)
		{
			// The first EventCard trigger of the card decides the range through DuelModule's
			// targeting filter, and every other slot becomes the no-effect list. Without such a
			// trigger the range is just the main target slot. E.g. a card with no trigger data
			// targeting one slot gets that slot in range and every other slot out of range.
			var triggerDatas = Data.DB.TriggerDataRepository.GetTriggerDatas(cardname);
			if (triggerDatas != null)
			{
				foreach (var data in triggerDatas)
				{
					if (data.Trigger == EvtaRel.Data.TriggerType.EventCard)
					{
						var filter = this.duelModule.GetTargettingFilterEffectRange(this.MyPlayerNo, mainTarget, cardId, data);
						List<Slot> selected = filter.Select(slotEnum => this.battlefield.GetSlot(slotEnum)).ToList();
						effectRange = selected;

						var notSelected = new List<Slot>();
						this.battlefield.ForEachSlot(slot => { if (!selected.Contains(slot)) notSelected.Add(slot); });
						noEffectRange = notSelected;
						return;
					}
				}
			}
			effectRange = new List<Slot>(){ this.battlefield.GetSlot(mainTarget) };

			var noEffect = new List<Slot>();
			this.battlefield.ForEachSlot(slot => { if (slot.SlotEnum != mainTarget) noEffect.Add(slot); });
			noEffectRange = noEffect;
		}

		/// <summary>
		/// Does nothing unless slot glow was flagged, and clears the flag first. With a selected
		/// slot where the card's action is valid, the card's effect range is focused and the other
		/// slots show as move targets or not targetable. Otherwise valid slots glow as move targets
		/// with any recommended damage, and invalid slots are marked untargetable.
		/// </summary>
		public void UpdateSlotGlow(HandCard card)
		{
			if (!this.markForSlotGlowUpdate)
				return;

			this.markForSlotGlowUpdate = false;

			if (!this.myPlayerHand.IsAvailable(card.CardId))
					return;

			List<Slot> validSlotList;
			List<Slot> invalidList;
			this.GetValidatedSlotList(card.CardId, out validSlotList, out invalidList);
			bool isRecruitSlot = (card.CardType == EvtaRel.Data.CardType.MeleeCharacterCard ||
									card.CardType == EvtaRel.Data.CardType.RangeCharacterCard);

			if (this.selectedSlot != null && this.CheckValidAction(card, this.selectedSlot))
			{
				List<Slot> associatedSlotList;
				List<Slot> notEffectSlotList;
				FindEffectRange(this.selectedSlot.SlotEnum, card.Name, card.CardId, out associatedSlotList, out notEffectSlotList);

				foreach (var associatedSlot in associatedSlotList)
				{
					associatedSlot.SetGlowState(Slot.GlowState.FocusedTarget);
				}

				foreach (var notEffectSlot in notEffectSlotList)
				{
					if (isRecruitSlot)
					{
						if (validSlotList.Contains(notEffectSlot))
						{
							notEffectSlot.SetGlowState(Slot.GlowState.MoveTarget);
						}
						else
						{
							var isSelectSlot = notEffectSlot.Character != null && notEffectSlot.Character.Card.Owner == this.MyPlayerNo;
							notEffectSlot.SetCannotTargetWhenRecruit(isSelectSlot);
						}
					}
					else
					{
						notEffectSlot.SetGlowState(validSlotList.Contains(notEffectSlot) ? Slot.GlowState.MoveTarget : Slot.GlowState.CanNotTarget);
					}
				}

				// The roll-over sound plays only in the valid-target case, which runs only when
				// the hovered slot changed.
				SoundModule.PlaySoundGroup("Bf_Stage_RollOver");
			}
			else
			{
				foreach (var validSlot in validSlotList)
				{
					validSlot.SetGlowState(Slot.GlowState.MoveTarget);

					if (this.recommendMatching.ContainsKey(validSlot))
					{
						validSlot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
						validSlot.SetRecomendDamage(this.recommendMatching[validSlot]);
					}
					else
					{
						validSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
					}
				}
				foreach (var invalidSlot in invalidList)
				{
					if (isRecruitSlot)
					{
						var isSelectSlot = invalidSlot.Character != null && invalidSlot.Character.Card.Owner == this.MyPlayerNo;
						invalidSlot.SetCannotTargetWhenRecruit(isSelectSlot);
					}
					else
					{
						invalidSlot.SetGlowState(Slot.GlowState.CanNotTarget);
					}
				}
			}
		}

		public void ResetCharacterGlow()
		{
			this.Battlefield.ForEachCharacter( (index, character) => {
				character.TurnOffSelectedGlow();				
			});
		}

		/// <summary>
		/// Also resets recommendation state and recommended damage to zero, so earlier
		/// recommendations don't survive a glow reset.
		/// </summary>
		public void DisableSlotGlow()
		{
			this.Battlefield.ForEachSlot( slot => {
				slot.SetGlowState(Slot.GlowState.NoGlow);
				slot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
				slot.SetRecomendDamage(0);
			});
		}

		#region Private Method

		/// <summary>
		/// 듀얼 종료 시 결과 후처리를 진행
		/// </summary>
		private void ShowDuelResult(bool isWin_)
		{
			// Runs once per duel: the isFinished flag guards it, and only the time-out handler
			// clears it before calling.
			if (this.isFinished)
				return;

			this.isFinished = true;
			// Blocks further input, which stops the slot FSM from updating.
			this.inputBlock = true;
			this.isWin = isWin_;

			this.historyModule.DuelEnd();
			if (detailCardModule.IsOpen())
				detailCardModule.Close();

			if (turnMarkerController != null)
				GameSystem.UnregisterModule(turnMarkerController);

			// The duel playlist fades out over 1 s and the victory or defeat playlist is left in
			// the sound module's buffer.
			SoundModule.StopPlaylist(1.0f);
			var soundModule = GameSystem.FindModule<SoundModule>();
			soundModule.PlaylistBuffer = (isWin_ == true) ? Playlist.Victory : Playlist.Defeat;
			// A playing low-life warning fades to silence over 0.5 s.
			if (DarkTonic.MasterAudio.MasterAudio.IsSoundGroupPlaying("Battle_LifeLowWarning"))
			{
				DarkTonic.MasterAudio.MasterAudio.FadeSoundGroupToVolume("Battle_LifeLowWarning", 0.0f, 0.5f);
			}

			// Stage IDs strictly between 100000 and 200000 that are in the campaign table and
			// whose Comics value is "CutsceneOnly" skip the result screen and go to the world map
			// opened at that stage. E.g. StageID 100005 with that Comics value never dispatches
			// DuelEndMessage.
			if ((100000 < this.Duel.StageID && this.Duel.StageID < 200000) && DB.CampaignStageDataManager.stageDataTable.ContainsKey(this.Duel.StageID) == true)
			{
				if (DB.CampaignStageDataManager.stageDataTable[this.Duel.StageID].Comics.Equals("CutsceneOnly") == true)
				{
					var switchMsg = new MVStateModule.SwitchToWorldmap();
					switchMsg.InitialStageID = this.Duel.StageID;
					switchMsg.Dispatch();
					return;
				}
			}

			// Otherwise the result screen gets everything it needs in one DuelEndMessage.
			var msg = new DuelSceneEndModule.DuelEndMessage();
			msg.DuelType = this.Duel.DuelType;
			msg.MyPlayerNo = this.Duel.MyPlayerNo;
			msg.OpponentPlayerNo = this.MyPlayerNo.GetOppositePlayerNo();
			msg.MyLeaderName = this.Duel.UserPlayer.Leader.Name;
			msg.OpponentLeaderName = this.Duel.OpponentPlayer.Leader.Name;
			msg.LastAttackerName = this.Duel.LastAttackerName;
			msg.DuelSceneParameter = this.DuelSceneParameter;
			msg.IsWin = this.isWin;
			msg.DuelTime = this.Duel.DuelTime;
			msg.AbleToGetLoseReward = this.Duel.AbleToGetLoseReward(MyPlayerNo);
			msg.Dispatch();
		}

		/// <summary>
		/// Uses the duel type so DuelProcessor can pick the action class for this mode and card
		/// type.
		/// </summary>
		private EvtaRel.Duel.Action.IDuelAction CreateUseCardAction(HandCard card, Slot targetSlot)
		{
			var action = EvtaRel.Duel.DuelProcessor.CreateUseCardAction(this.Duel.DuelType, this.MyPlayerNo, card.CardId, targetSlot.SlotEnum, card.CardType);
			return action;
		}

		/// <summary>
		/// Same as the targeting version but with no target slot.
		/// </summary>
		private EvtaRel.Duel.Action.IDuelAction CreateUseNonTargettingAction(HandCard card)
		{
			var action = EvtaRel.Duel.DuelProcessor.CreateUseCardAction(this.Duel.DuelType, this.MyPlayerNo, card.CardId, null, card.CardType);
			return action;
		}

		/// <summary>
		/// False when the hand reports the card unavailable; otherwise builds the action for the
		/// slot and asks DuelModule whether it is valid.
		/// </summary>
		private bool CheckValidAction(HandCard card, Slot targetSlot)
		{
			if (!this.myPlayerHand.IsAvailable(card.CardId))
				return false;

			var action = CreateUseCardAction(card, targetSlot);

			return this.duelModule.IsValidAction(action);
		}

		/// <summary>
		/// Invalid actions are dropped silently. For a valid one, a cutscene waiting on an Action
		/// yield is continued first unless isYieldContinue is false, so a CutsceneController must
		/// be registered on that path; then the action is queued.
		/// </summary>
		private void AddAction(EvtaRel.Duel.Action.IDuelAction action, bool isYieldContinue = true)
		{
			if (duelModule.IsValidAction(action))
			{
				if (isYieldContinue)
				{
					GameSystem.FindModule<CutsceneController>().Continue(
						YieldType.Action);
				}

				this.duelModule.AddDuelAction(action);
			}
		}

		/// <summary>
		/// Presents the phase for a player: records them as the current player, flags the hand
		/// refresh, clears both HUD turn effects and, in scripted duels, echoes a DoPhaseAction
		/// with the logic's phase. It then branches on the mirrored phase, tidies up after
		/// MainPhase, and updates the turn marker while the duel runs.
		/// </summary>
		private void DoPhase(PlayerNo playerNo)
		{
			this.CurrentTurnPlayerNo = playerNo;
			this.markForHandGlowUpdate = true;

			MyPlayerHUD.SetTurnEffect(false);
			OpponentPlayerHUD.SetTurnEffect(false);

			if (this.Duel.DuelType.IsScripted())
			{
				this.AddAction(new EvtaRel.Duel.Action.DoPhaseAction(playerNo, this.Duel.Phase), isYieldContinue: false);
			}

			switch (this.phase)
			{
				case Phase.TurnBeginPhase:
				{
						var flag = !this.Duel.HasFlag(DuelFlag.DisableTurnAnnouncement);
						if (flag == true)
						{
							// The delay equals the sweep's full length, Row × Interval, so the
							// turn effect starts when SweepDoneMessage fires; e.g. Row 4 and
							// Interval 0.1 give 0.4 s.
							float intervalTime = EvtaRel.Duel.Battlefield.Row * DB.PresentationDataRepository.Data.BattlefieldRadar.Interval;
							Presentation.Holder.Add(DOVirtualEx.DelayedCallFix(intervalTime, () =>
							{
								PlayTurnSideEffect(playerNo);
							}));
						}

						if (this.Duel.TurnSide == this.MyPlayerNo)
						{
							this.myPlayerHand.IsMyTurnAndPhase = true;
						}
					}
					break;

				case Phase.EveryTurnTriggerPhase:
					break;

				case Phase.MainPhase:
					new InputLock { Value = false }.Dispatch();
					break;

				case Phase.TurnEndPhase:
					this.myPlayerHand.IsMyTurnAndPhase = false;
					this.detailCardModule.IsMyPlayerMyMainTurn = false;
		            break;

				// Slot-machine spinning: my hand is opened, the slot button refresh is flagged,
				// and a wheel spin starts for each player the calculator says can recruit.
				case Phase.SlotSpinningPhase:
					this.detailCardModule.IsMyPlayerMyMainTurn = true;
					this.myPlayerHand.IsMyTurnAndPhase = true;
					this.UpdateMyHandState();
					this.markForSlotButtonUpdate = true;

					if (EvtaRel.Duel.SlotMachineDuelCalculator.CheckRecruitAble(this.Duel, PlayerNo.Player1))
					{
						new Presentation.SpinWheelMessage { Player = PlayerNo.Player1 }.Dispatch();
					}
					if (EvtaRel.Duel.SlotMachineDuelCalculator.CheckRecruitAble(this.Duel, PlayerNo.Player2))
					{
						new Presentation.SpinWheelMessage { Player = PlayerNo.Player2 }.Dispatch();
					}
					break;

				case Phase.SlotActionCardPhase:
					{ //Timer에 StopSlotMachine가 Dispatch될 때 까지 대기.
						this.myPlayerHand.IsMyTurnAndPhase = true;
						UpdateMyHandState();

						Action stopAction = () => {
							this.myPlayerHand.IsMyTurnAndPhase = false;
							this.detailCardModule.IsMyPlayerMyMainTurn = false;
							EvtaRel.Duel.Action.DuelActionEndSlotActionCardPhase action = new EvtaRel.Duel.Action.DuelActionEndSlotActionCardPhase(this.Duel.MyPlayerNo);
							this.AddAction(action);
						};

						if (EvtaRel.Duel.SlotMachineDuelCalculator.HasUsableEventCard(this.Duel, this.MyPlayerNo))
						{
							this.StartSlotMachineTimer(this.Duel.MyPlayerNo, SlotMachineTimer.ActionCardWaitTime, false, stopAction);
						}
						else
						{
							stopAction();
						}
					}
					break;
			}

			// Runs for the phase right after MainPhase: the end-turn button is refreshed and the
			// hand, slot glow, gradients and detail turn flag are switched off.
			if (this.Duel.GetBeforePhase(this.phase) == Phase.MainPhase)
			{
				this.markForAttackButtonUpdate = true;
				this.myPlayerHand.IsMyTurnAndPhase = false;
				DisableSlotGlow();
				DisableGradientAll();
				this.detailCardModule.IsMyPlayerMyMainTurn = false;
			}
			
			if (!this.Duel.IsDuelEnd)
				this.turnMarkerController.SetTurnData(this.Duel.DuelType, this.Duel.Turn, this.CurrentTurnPlayerNo == this.MyPlayerNo, this.CurrentTurnPlayerNo, this.phase);
		}

		/// <summary>
		/// Ends the mirrored phase for the duel's turn side, whichever player that is.
		/// </summary>
		private void EndPhase(PlayerNo playerNo)
		{
			var action = Duel.CreateEndPhaseAction(this.Duel.TurnSide, this.phase, false);

			this.AddAction(action);
		}

		/// <summary>
		/// Starts with every existing board slot in the invalid list and moves each slot DuelModule
		/// reports as valid over. E.g. with 9 slots and 2 valid ones, the results hold 2 and 7
		/// slots.
		/// </summary>
		private void GetValidatedSlotList(int cardID, out List<Slot> validSlots, out List<Slot> invalidSlots)
		{
			validSlots = new List<Slot>();
			invalidSlots = new List<Slot>();

			for(int index = 0; index < EvtaRel.Duel.Battlefield.Size; index++)
			{
				var slot = this.Battlefield.GetSlotBySlotIndex(index);
				if(slot != null)
				{
					invalidSlots.Add(slot);
				}
			}
			
			var list = this.duelModule.GetValidatedSlotList(this.MyPlayerNo, cardID);
			foreach (var slot in list)
			{
				var validSlot = this.Battlefield.GetSlot(slot.SlotEnum);
				validSlots.Add(validSlot);
				invalidSlots.Remove(validSlot);
			}
		}

		public void UpdateRecommendSlot(int cardId)
		{
			// Cleared before the early returns, so stale recommendations never survive a disabled
			// flag or a non-character card.
			this.recommendMatching.Clear();

			if (this.Duel.HasFlag(DuelFlag.DisableSlotRecommend))
				return;

			if (!DuelCalculator.IsCharacterCard(this.duelModule.Duel, cardId))
				return;

			var matchingList = this.duelModule.GetRecommendRecruitMatchingSlots(this.MyPlayerNo, cardId);

			foreach (var keyValue in matchingList)
			{
				var slot = this.Battlefield.GetSlot(keyValue.Key);
				this.recommendMatching.Add(slot, keyValue.Value);
			}
		}

		/// <summary>
		/// Turns the logic's movable slots into the matching board slot views.
		/// </summary>
		private List<Slot> GetMovableSlotList(SlotEnum slotEnum)
		{
			var result = new List<Slot>();

			var slotList = this.duelModule.GetMovableSlotList(this.MyPlayerNo, slotEnum);

			foreach (var slot in slotList)
			{
				result.Add(this.Battlefield.GetSlot(slot.SlotEnum));
			}

			return result;
		}

		/// <summary>
		/// Enabling also makes the button interactable; disabling only deactivates it.
		/// </summary>
		private void SetEndTurnButton(bool enable)
		{
			this.endTurnBtn.SetActive(enable);
			if (enable)
				this.endTurnBtn.Interactable = true;
		}

		private void UpdateUserInput()
		{
			// The slot FSM gets no Update while input is blocked or the duel is finished.
			if (this.inputBlock || this.isFinished)
				return;

			this.slotEventFSM.Update();
		}

		private void UpdateMyHandState()
		{
			this.myPlayerHand.UpdateDisable();
			this.myPlayerHand.UpdateSynergy();
		}

		/// <summary>
		/// The slot holding the card is marked selected and its character's selected glow is turned
		/// on. Slots it can move to glow as attack targets when they belong to the other player, or
		/// as move targets otherwise, with arrows. Neighboring slots it can't reach are marked
		/// untargetable.
		/// </summary>
		private void SetMovableSlotGlow(int centerCardId)
		{
			var centerSlot = this.Battlefield.GetSlot(centerCardId);
			if (centerSlot == null)
				return;

			var nearSlotList = this.Battlefield.GetNearSlots(centerSlot);
			var moveableList = this.GetMovableSlotList(centerSlot.SlotEnum);
			var character = centerSlot.Character;

			centerSlot.SetGlowState(Slot.GlowState.SelectedCharacter);
			if (!character.IsSelected)
			{
				character.TurnOnSelectedGlow();
			}

			foreach (var slot in moveableList)
			{
				// Neutral slots never count as enemies, so they always get the move-target glow.
				var isEnemy = slot.PlayerNo != centerSlot.PlayerNo && slot.PlayerNo != PlayerNo.Neutral;
				slot.SetGlowState(isEnemy ? Slot.GlowState.AttackTarget : Slot.GlowState.MoveTarget);
				slot.SetArrowState(centerSlot.SlotEnum, slot.SlotEnum, PlayerNo.Player1 == this.MyPlayerNo);
			}

			var cantSelectSetList = nearSlotList.Except(moveableList);
			foreach (var slot in cantSelectSetList)
			{
				slot.SetGlowState(Slot.GlowState.CanNotTarget);
			}
		}

		/// <summary>
		/// For a move from the start slot onto an occupied slot, simulates the fight and shows the
		/// result on the defender. A battle-line check and its damage are added only when the
		/// attacker survives and the defender dies. For an empty target, the slot is recommended
		/// with the damage when the move would make a battle line.
		/// </summary>
		private void SetRecommendation(Slot startSlot, Slot endSlot)
		{
			if (startSlot == null && endSlot == null)
				return;

			if (startSlot == null)
			{
				endSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
				return;
			}

			var damage = 0;
			var startCharacter = startSlot.Character;
			var endCharacter = endSlot.Character;
			if (startCharacter != null && endCharacter != null)
			{
				var info = DuelCalculator.CombatSimulation(Duel, this.MyPlayerNo, startSlot.SlotEnum, endSlot.SlotEnum);

				// With no simulation result the defender's display is left unchanged.
				if (info == null)
					return;

				var canMakeBattleLine = false;
				if (!info.IsAttackerDead && info.IsDefenderDead)
				{
					canMakeBattleLine = DuelCalculator.CanMakeBattleLineAfterMove(Duel, out damage, startSlot.SlotEnum, endSlot.SlotEnum);
				}
				endCharacter.SetCombatInfo(info, canMakeBattleLine, damage);
			}
			else
			{
				if (DuelCalculator.CanMakeBattleLineAfterMove(Duel, out damage, startSlot.SlotEnum, endSlot.SlotEnum))
				{
					endSlot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
					endSlot.SetRecomendDamage(damage);
					return;
				}
				else
				{
					endSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
				}
			}
		}

		/// <summary>
		/// Every visible character other than the center one gets a gradient: Attackable only when
		/// its slot is reachable and belongs to the other player, Unreachable otherwise. E.g. a
		/// reachable slot holding my own character gets Unreachable.
		/// </summary>
		private void SetGradientAll(Slot centerSlot)
		{
			if (centerSlot == null || centerSlot.Character == null)
				return;

			var movableSlots = this.GetMovableSlotList(centerSlot.SlotEnum);
			foreach (SlotEnum slotEnum in Enum.GetValues(typeof(SlotEnum)))
			{
				var slot = this.Battlefield.GetSlot(slotEnum);

				if (slot == null)
					continue;

				var hasChar = slot.Character != null;
				var moveable = movableSlots.Contains(slot);
				var isEnemy = slot.PlayerNo != centerSlot.PlayerNo && slot.PlayerNo != PlayerNo.Neutral;
				var isCenter = slot.SlotEnum == centerSlot.SlotEnum;

				if (hasChar && !isCenter)
				{
					if (slot.Character.IsAppear)
					{
						var gardientType = !moveable || !isEnemy ? Character.GradientType.Unreachable : Character.GradientType.Attackable;
						slot.Character.Gradient.TurnOn(gardientType);
					}
				}
			}
		}

		/// <summary>
		/// Turns off the gradient of every visible character except the one on the exception slot,
		/// when one is given.
		/// </summary>
		private void DisableGradientAll(SlotEnum? exception = null)
		{
			this.Battlefield.ForEachSlot(slot =>
			{
				if (exception == null || (exception.Value != slot.SlotEnum || exception == null))
				{
					if (slot.Character != null && slot.Character.IsAppear)
					{
						slot.Character.Gradient.TurnOff();
					}
				}
			});
		}

		/// <summary>
		/// The pointer is created once, parented to the hand layer and reused; each call makes sure
		/// it is active and resets its sprite.
		/// </summary>
		private void EnablePointer()
		{
			if (!this.mousePointer)
			{
				var prefab = BundleResources.Load<GameObject>("Prefabs/UI/MousePointer");
				var pointer = UnityEngine.Object.Instantiate(prefab);
				pointer.transform.SetParent(this.myPlayerHand.Layer);
				this.mousePointer = pointer.GetComponent<MousePointer>();
			}

			if (!this.mousePointer.GetActiveSelf())
			{
				this.mousePointer.SetActive(true);
			}

			this.mousePointer.SetPointer("Fx_touch_drag_circle_01");
		}

		/// <summary>
		/// The button becomes interactable only when both the mirrored phase and side and the
		/// logic's phase and turn side say it is my main phase, the skip-button flag is off and
		/// DuelModule allows skipping. An already interactable button is left alone. Outside my
		/// main phase it is made non-interactable.
		/// </summary>
		private void CheckAndShowEndTurnButton()
		{
			var isCurrentPhaseMain = this.phase == Phase.MainPhase;
			var isCurrentPlayerHasTurn = this.side == this.MyPlayerNo;
			bool isMainPhaseAndMyTurn = isCurrentPhaseMain && isCurrentPlayerHasTurn;

			var isDuelPhaseMain = (this.duelModule.Duel.Phase == Phase.MainPhase);
			var isRealTurnPlayerMe = this.MyPlayerNo == this.duelModule.Duel.TurnSide;

			var existRealTurn = (isRealTurnPlayerMe) && (isDuelPhaseMain);

			if(isMainPhaseAndMyTurn && existRealTurn && !this.duelModule.Duel.HasFlag(DuelFlag.DisableTurnSkipButton))
			{
				if(this.endTurnBtn.Interactable == true)
					return;

				if (this.duelModule.CheckSkipButtonStatus(this.MyPlayerNo))
				{
					this.endTurnBtn.Interactable = true;
				}
			}
			else
			{
				this.endTurnBtn.Interactable = false;
			}
		}

		/// <summary>
		/// Only ever enables the slot machine button; disabling happens in the click handler and
		/// when the spinning phase ends.
		/// </summary>
		private void CheckSlotButton()
		{
			var isCurrentPhaseMain = this.phase == Phase.SlotSpinningPhase;
			var isCurrentPlayerHasTurn = this.side == this.MyPlayerNo;
			bool isSlotSpinningPhase = isCurrentPhaseMain && isCurrentPlayerHasTurn;

			var isDuelPhaseMain = (this.phase == Phase.SlotSpinningPhase);
			var isRealTurnPlayerMe = this.MyPlayerNo == this.duelModule.Duel.TurnSide;
			var existRealTurn = (isRealTurnPlayerMe) && (isDuelPhaseMain);

			if(isSlotSpinningPhase)
			{
				if(existRealTurn)
				{
					this.slotMachineButton.Interactable = true;
				}
			}
		}

		/// <summary>
		/// The modules are looked up first because the Duel property reads duelModule. Leader cards
		/// are created from the duel state and passed to the battlefield and both HUDs. The duel is
		/// then marked started, the stopwatch restarted, the slot FSM set to Default, the slot
		/// machine button hidden and old recommendations cleared.
		/// </summary>
		private void InitializeDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam)
		{
			this.duelModule = GameSystem.FindModule<DuelModule>();
			this.matchingLineModule = GameSystem.FindModule<MatchingLineModule>();
			this.turnMarkerController = GameSystem.FindModule<TurnMarkerController>();

			this.DuelSceneParameter = dsParam;

			var aMyLeader = DB.CardDataRepository.CreateCard(this.Duel.UserPlayer.Leader.Name);
			var aOppLeader = DB.CardDataRepository.CreateCard(this.Duel.OpponentPlayer.Leader.Name);

			this.MyPlayerNo = myPlayerNo;
			this.isFinished = false;
			this.Battlefield.Initialize(this.MyPlayerNo, this.OpponentPlayerNo, aMyLeader, aOppLeader);

			bool isDiscardVisualized = duelModule.Duel.DuelType.IsDiscardVisualized(); //스토리 모드의 경우 유저 폐기패 visualize 처리를 위해 넘김.
			this.myPlayerHand.Initialize(this.duelModule, this.MyPlayerNo);
			this.opponentPlayerHand.Initialize(this.OpponentPlayerNo, isDiscardVisualized);

			this.detailCardModule.SetActive(false);

			var aMyPlayer = this.Duel.GetPlayer(this.MyPlayerNo);
			var aOppPlayer = this.Duel.GetPlayer(this.MyPlayerNo.GetOppositePlayerNo());

			this.MyPlayerHUD.Init(this.MyPlayerNo, this.DuelSceneParameter.MyName, aMyLeader.CardData, aMyPlayer.MaxHp, aMyPlayer.MaxResourceCount, aMyPlayer.ResourceCount);
			this.OpponentPlayerHUD.Init(this.OpponentPlayerNo, this.DuelSceneParameter.OpponentName, aOppLeader.CardData, aOppPlayer.MaxHp, aOppPlayer.MaxResourceCount, aOppPlayer.ResourceCount, enableEffect: true, isOpponent: true);

			new DebugMenu.DebugMenuMessage().Dispatch("RegisterButton");

			this.duelStarted = true;
			this.stopwatch.Reset();
			this.stopwatch.Start();

			this.slotEventFSM.Setup(this, SlotEventState.Default);
			this.slotMachineButton.gameObject.SetActive(false);

			this.recommendMatching.Clear();
		}

		/// <summary>
		/// Rebuilds only the battlefield and both HUDs from the current leaders; hands, FSM and
		/// timers are untouched.
		/// </summary>
		public void SetNewLeader()
		{
			var aMyLeader = DB.CardDataRepository.CreateCard(this.Duel.UserPlayer.Leader.Name);
			var aOppLeader = DB.CardDataRepository.CreateCard(this.Duel.OpponentPlayer.Leader.Name);

			this.Battlefield.Initialize(this.MyPlayerNo, this.OpponentPlayerNo, aMyLeader, aOppLeader);

			var aMyPlayer = this.Duel.GetPlayer(this.MyPlayerNo);
			var aOppPlayer = this.Duel.GetPlayer(this.MyPlayerNo.GetOppositePlayerNo());

			this.MyPlayerHUD.Init(this.MyPlayerNo, this.DuelSceneParameter.MyName, aMyLeader.CardData, aMyPlayer.MaxHp, aMyPlayer.MaxResourceCount, aMyPlayer.ResourceCount);
			this.OpponentPlayerHUD.Init(this.OpponentPlayerNo, this.DuelSceneParameter.OpponentName, aOppLeader.CardData, aOppPlayer.MaxHp, aOppPlayer.MaxResourceCount, aOppPlayer.ResourceCount, enableEffect: true, isOpponent: true);
		}

		private void SelectMusic()
		{
			var duel = this.duelModule.Duel;
			float winningPoint = DB.PresentationDataRepository.Data.Common.BattlefieldWinningPoint;

			Player me = duel.UserPlayer;
			Player opp = duel.OpponentPlayer;

			BattlefieldMusic musicToChange = BattlefieldMusic.Normal;
			if (me.HP > opp.HP && opp.HP < (opp.MaxHp*winningPoint))
			{
				musicToChange = BattlefieldMusic.UserWinning;
			}
			else if (opp.HP > me.HP && me.HP < (me.MaxHp*winningPoint))
			{
				musicToChange = BattlefieldMusic.UserLosing;
			}

			var modu_sound = GameSystem.FindModule<SoundModule>();
			switch (musicToChange)
			{
				case BattlefieldMusic.Normal:
					SoundModule.ChangeDuelPlaylist(modu_sound.DuelMainPlaylist);
					break;

				case BattlefieldMusic.UserWinning:
					SoundModule.ChangeDuelPlaylist(Playlist.Winning);
					break;

				case BattlefieldMusic.UserLosing:
					SoundModule.ChangeDuelPlaylist(Playlist.Losing);
					break;
			}
		}

		/// <summary>
		/// Draws recommendations for every slot the character can move to; skipped for empty slots
		/// or when DisableSlotRecommend is set.
		/// </summary>
		private void UpdateMoveRecommendation(Slot slot)
		{
			if (slot == null || slot.Character == null)
				return;

			if (Duel.HasFlag(DuelFlag.DisableSlotRecommend))
				return;

			var movableSlots = GetMovableSlotList(slot.SlotEnum);

			foreach (var div in movableSlots)
			{
				SetRecommendation(slot, div);
			}
		}

		/// <summary>
		/// Trial and Challenge hide both leaders, both HUDs and the battlefield (plus Challenge
		/// objectives) and prepare the slot effects and VS entrance that ShowDuelStartPresentation
		/// later plays. SpecialMission only prepares the slot effects. Network duel types register
		/// the NewEntranceModule that ShowDuelStartPresentation looks up.
		/// </summary>
		private void InitializeDuelEnterPresentation()
		{
			var duelType = this.Duel.DuelType;

			switch (duelType)
			{
				case DuelType.Trial:
				case DuelType.Challenge:
					{
						this.InitSlotEnterEffects();
						this.Battlefield.MyLeader.SetActive(false);
						this.Battlefield.OpponentLeader.SetActive(false);
						this.HideDirectHUD(isOpponent: false);
						this.HideDirectHUD(isOpponent: true);
						this.Battlefield.Hide();
						if (duelType == DuelType.Challenge)
						{
							var objectiveController = Melvezo.GameSystem.FindModule<ObjectiveController>();
							if (objectiveController != null)
							{
								objectiveController.HideObjectives();
							}
						}
						this.InitVSEntrance();
						break;
					}

				case DuelType.SpecialMission:
					this.InitSlotEnterEffects();
					break;
				case DuelType.RandomPVP:
				case DuelType.FriendPVP:
				case DuelType.RankingPVP:
				case DuelType.RankingPVE:
				case DuelType.LabArena:
					{
						Melvezo.GameSystem.RegisterModule(new NewEntranceModule());
					}
					break;
			}
		}


		/// <summary>
		/// Builds the VS entrance while it stays hidden and paused: a tinted overlay, the entrance
		/// director, both leaders' sprites, names, descriptions and tiers, and two actions the
		/// timeline calls to sync with the leader voice. The debug button stays disabled until
		/// PlayVSEntrance's completion callback.
		/// </summary>
		private void InitVSEntrance()
		{
			var debug = GameSystem.FindModule<DebugMenu.DebugMenuController>();
			debug.SetButtonActive(false);

			this.overlayGo = BundleResources.Load<GameObject>("Prefabs/Cutscene/CanvasOverlay");
			this.overlayGo = UnityEngine.Object.Instantiate<GameObject>(this.overlayGo, this.frontLayersTransform);
			var image = this.overlayGo.GetComponent<Image>();
			var overlayColor = Color.black;
			ColorUtility.TryParseHtmlString("#16252D", out overlayColor);
			image.color = overlayColor;
			image.material = BundleResources.Load<Material>("Materials/UI_Multiply");

			this.vsEntranceDirectorHelper = DirectorTool.PlayOnce("Prefabs/Cutscene/PVPEntrance/Fx_VSEntrance", this.frontLayersTransform, isLocal: true);
			GameObject vsEntrance = vsEntranceDirectorHelper.gameObject;

			GameObject myTextlist = vsEntrance.FindChildByName("MyText");
			Text myLeaderText = (Text)myTextlist.FindChildByName(typeof(Text), "MyLeaderName");
			Text myDescriptionText = (Text)myTextlist.FindChildByName(typeof(Text), "MyLeaderDescription");
			Tier myTier = (Tier)myTextlist.FindChildByName(typeof(Tier), "VS_MyTier");
			Text myTitleTxt = (Text)myTextlist.FindChildByName(typeof(Text), "TitleText");
			GameObject myTitleBgImg = myTextlist.FindChildByName("TitleBG");

			Image myLeader_BackImage = (Image)vsEntrance.FindChildByName(typeof(Image), "MyLeaderImage_Back");
			Image myLeader_1stImage = (Image)vsEntrance.FindChildByName(typeof(Image), "MyLeaderImage_1st");
			Image myLeader_2ndImage = (Image)vsEntrance.FindChildByName(typeof(Image), "MyLeaderImage_2nd");
			Image myLeader_Scale_A = (Image)vsEntrance.FindChildByName(typeof(Image), "MyLeaderImage_Scale_A");
			UiParticles.UiParticles myLeader_BodyGlow = (UiParticles.UiParticles)myLeader_1stImage.gameObject.FindChildByName(typeof(UiParticles.UiParticles), "My_BodyGlow");

			GameObject oppTextlist = vsEntrance.FindChildByName("OppText");
			Text oppLeaderText = (Text)oppTextlist.FindChildByName(typeof(Text), "OppoLeaderName");
			Text oppDescriptionText = (Text)oppTextlist.FindChildByName(typeof(Text), "OppoLeaderDescription");
			Tier oppTier = (Tier)oppTextlist.FindChildByName(typeof(Tier), "VS_OpponentTier");
			Text oppTitleTxt = (Text)oppTextlist.FindChildByName(typeof(Text), "TitleText");
			GameObject oppTitleBgImg = oppTextlist.FindChildByName("TitleBG");

			Image oppLeader_BackImage = (Image)vsEntrance.FindChildByName(typeof(Image), "OppoLeaderImage_Back");
			Image oppLeader_1stImage = (Image)vsEntrance.FindChildByName(typeof(Image), "OppoLeaderImage_1st");
			Image oppLeader_2ndImage = (Image)vsEntrance.FindChildByName(typeof(Image), "OppoLeaderImage_2nd");
			Image oppLeader_Scale_A = (Image)vsEntrance.FindChildByName(typeof(Image), "OppoLeaderImage_Scale_A");
			UiParticles.UiParticles oppLeader_BodyGlow = (UiParticles.UiParticles)oppLeader_1stImage.gameObject.FindChildByName(typeof(UiParticles.UiParticles), "Opp_BodyGlow");

			var myLeaderSprite = this.Battlefield.MyLeader.FigureImage.sprite;
			myLeader_BackImage.sprite = myLeaderSprite;
			myLeader_1stImage.sprite = myLeaderSprite;
			myLeader_2ndImage.sprite = myLeaderSprite;
			myLeader_Scale_A.sprite = myLeaderSprite;

			var oppoLeaderSprite = this.Battlefield.OpponentLeader.FigureImage.sprite;
			oppLeader_BackImage.sprite = oppoLeaderSprite;
			oppLeader_1stImage.sprite = oppoLeaderSprite;
			oppLeader_2ndImage.sprite = oppoLeaderSprite;
			oppLeader_Scale_A.sprite = oppoLeaderSprite;

			// The local glow's material gets its texture set directly, while the opponent's glow
			// gets a new Material copy before its texture is set.
			myLeader_BodyGlow.material.SetTexture("_MainTex", this.Battlefield.MyLeader.FigureImage.mainTexture);
			Material oppglowMaterial = new Material(oppLeader_BodyGlow.material);
			oppglowMaterial.SetTexture("_MainTex", this.Battlefield.OpponentLeader.FigureImage.mainTexture);
			oppLeader_BodyGlow.material = oppglowMaterial;

			MatchNames(myLeaderText, myTitleTxt, this.Battlefield.MyLeader.Name, this.DuelSceneParameter.MyName);
			myTitleBgImg.SetActive(myTitleTxt.gameObject.activeSelf);
			



			MatchDescription(myDescriptionText, this.Battlefield.MyLeader.Name, this.Battlefield.MyLeader.Desc);

			MatchNames(oppLeaderText, oppTitleTxt, this.Battlefield.OpponentLeader.Name, this.DuelSceneParameter.OpponentName);
			oppTitleBgImg.SetActive(oppTitleTxt.gameObject.activeSelf);
			
	
			MatchDescription(oppDescriptionText, this.Battlefield.OpponentLeader.Name, this.Battlefield.OpponentLeader.Desc);

			// Tiers are shown only for challenge duels and hidden for every other parameter type.
			var challengeParam = this.DuelSceneParameter as ChallengeDuelSceneParameter;
			if (challengeParam != null)
			{
				myTier.InitializeChallenge(challengeParam.MyTierInfo.Tier, challengeParam.MyTierInfo.Score);
				oppTier.InitializeChallenge(challengeParam.OppTierInfo.Tier, challengeParam.OppTierInfo.Score);
			}
			else
			{
				myTier.SetActive(false);
				oppTier.SetActive(false);
			}

			// Kept paused and inactive until PlayVSEntrance resets and plays it.
			vsEntranceDirectorHelper.Pause();
			vsEntranceDirectorHelper.gameObject.SetActive(false);

			DG.Tweening.Tween voiceTracker = null;

			// Plays my leader's matching-scene voice: variant 1 when my leader's speech data names
			// the opponent's original leader as counterpart, else variant 0. With no speech entry
			// voiceLength stays -1 and nothing is scheduled. Otherwise, once the voice ends, the
			// director and entrance sequence are resumed if paused.
			vsEntranceDirectorHelper.ActionPool["StartLeaderVoice"] = (float duration) =>
			{
				string myOriginalLeaderName = DB.LeaderDataRepository.GetOriginalLeaderName(this.Battlefield.MyLeader.Name);
				string oppOriginalLeaderName = DB.LeaderDataRepository.GetOriginalLeaderName(this.Battlefield.OpponentLeader.Name);

				float voiceLength = -1;

				if (DB.LeaderSpeechDataRepository.LeaderSpeechData.ContainsKey(myOriginalLeaderName)) {
					string counterpartLeaderName = DB.LeaderSpeechDataRepository.LeaderSpeechData[myOriginalLeaderName].CounterpartLeader;
					if (!counterpartLeaderName.IsNullOrEmpty() && counterpartLeaderName.Equals(oppOriginalLeaderName))
						voiceLength = IxmeZa.VoiceHelper.PlayVoice(this.Battlefield.MyLeader.Name, IxmeZa.VoiceHelper.VoiceType.MatchingScene, 1);
					else
						voiceLength = IxmeZa.VoiceHelper.PlayVoice(this.Battlefield.MyLeader.Name, IxmeZa.VoiceHelper.VoiceType.MatchingScene, 0);
				}

				if(voiceLength > 0)
				{
					voiceTracker = DOVirtualEx.DelayedCallFix(voiceLength, () => {
						if (this.vsEntranceDirectorHelper.IsPaused)
							this.vsEntranceDirectorHelper.Play();

						if (entranceSequence != null && !entranceSequence.IsPlaying())
							entranceSequence.Play();
					});
				}
			};

			// Pauses the director and entrance sequence only while the voice timer is still
			// running, so the timeline waits for a voice longer than its segment; the voice
			// timer's callback resumes both.
			vsEntranceDirectorHelper.ActionPool["Pause"] = (float duration) =>
			{				
				if(voiceTracker != null && voiceTracker.IsPlaying())
				{
					vsEntranceDirectorHelper.Pause();
					if (entranceSequence != null && entranceSequence.IsPlaying())
						entranceSequence.Pause();
				}
			};

			var matchLightCount = (Text)vsEntrance.FindChildByName(typeof(Text), "TodayWin");
			matchLightCount.SetActive(false);
		}

		/// <summary>
		/// Initializes lazily when needed, then resets and plays the director. The debug button
		/// comes back on completion, and the overlay is deactivated and destroyed once playing
		/// starts.
		/// </summary>
		private void PlayVSEntrance()
		{
			if(this.vsEntranceDirectorHelper == null)
			{
				InitVSEntrance();
			}
			
			this.vsEntranceDirectorHelper.gameObject.SetActive(true);
			this.vsEntranceDirectorHelper.Reset();
			this.vsEntranceDirectorHelper.Play();
			this.vsEntranceDirectorHelper.AddOnComplete(()=> {
				var debug = GameSystem.FindModule<DebugMenu.DebugMenuController>();
				debug.SetButtonActive(true);
			});


			if (this.overlayGo != null)
			{
				this.overlayGo.SetActive(false);
				UnityEngine.Object.Destroy(overlayGo);
			}
		}

		/// <summary>
		/// A player-character leader with a user name shows that name and hides the title. Any
		/// other leader shows its localized alias and uses the user name as title, hiding the title
		/// when the name is empty.
		/// </summary>
		void MatchNames(Text leaderText, Text titleText, string leaderName, string userName)
		{
			if (Data.DB.LeaderDataRepository.IsPlayerCharacterName(leaderName) && !userName.IsNullOrEmpty())
			{
				leaderText.CheckDefaultFont().text = userName;
				titleText.gameObject.SetActive(false);
			}
			else
			{
				var aliasKey = Data.DB.CardDataRepository.GetCardData(leaderName).currentAliasKey;
				var leader = Data.DB.LocalizationDataRepository.TranslateText(aliasKey);
				leaderText.CheckDefaultFont().text = leader;

				if (userName.IsNullOrEmpty())
				{
					titleText.gameObject.SetActive(false);
				}
				else
				{
					titleText.CheckDefaultFont().text = userName;
				}
			}
		}

		/// <summary>
		/// A runtime description is shown as is. Otherwise the leader's localized description is
		/// formatted with its trigger values, e.g. a template "Deal {0} damage" with value 3 gives
		/// "Deal 3 damage". A leader missing from the data leaves the text unchanged.
		/// </summary>
		void MatchDescription(Text descriptionText, string leaderName, string leaderDesc)
		{
			if (!leaderDesc.IsNullOrEmpty())
			{
				descriptionText.CheckDefaultFont().text = leaderDesc;
			}
			else
			{
				var data = DB.LeaderDataRepository.Find(leaderName);
				if (data == null)
					return;

				var description = DB.LocalizationDataRepository.TranslateText( data.DescKey ) ?? String.Empty;
				var param = DB.LeaderDataRepository.GetLeaderTriggerValue(data.Name).ToArray();
				descriptionText.CheckDefaultFont().text = String.Format(description, param);
			}
		}

		/// <summary>
		/// Binds each child of the slot layer to the director at index i + 1, keeps the layer
		/// hidden until PlaySlotEnterEffects, and dispatches SlotEffectEnd when the director
		/// completes.
		/// </summary>
		void InitSlotEnterEffects()
		{
			var slotEnterEffectsPrefab = BundleResources.Load<GameObject>("Prefabs/Cutscene/PVPEntrance/Fx_Duel_Slot");

			var tempGameObject = UnityEngine.Object.Instantiate(slotEnterEffectsPrefab);
			this.slotEffectDirectorHelper = tempGameObject.GetOrAddComponent<Presentation.PlayableDirectorHelper>();
			for (int slotIndex = slotLayer.transform.childCount, i = 0; i < slotIndex; i++)
			{
				Transform slot = slotLayer.transform.GetChild(i);
				slotEffectDirectorHelper.SetGenericBinding(i + 1, slot.gameObject);
			}
			slotLayer.SetActive(false);

			slotEffectDirectorHelper.SetOnComplete(() => {
				new EntranceMessage.SlotEffectEnd().Dispatch();
			});
		}

		/// <summary>
		/// Does nothing for duel types that never prepared the slot effects.
		/// </summary>
		void PlaySlotEnterEffects()
		{
			if(this.slotEffectDirectorHelper == null)
				return;

			slotLayer.SetActive(true);
			this.slotEffectDirectorHelper.Play();
		}
		#endregion

		#region Mission
		/// <summary>
		/// Shows a card in front of the camera, holds it, plays a destroy effect, then fades and
		/// destroys it; the tween is kept by the presentation holder.
		/// </summary>
		[Handler]
		private void OnHandle(ExlieAfterKnockOutMessage msg)
		{
			var detailcardPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Detail");

			var instance = UnityEngine.Object.Instantiate(
										 detailcardPrefab,
										 this.FrontLayersTransform);
			var card = msg.CardDesc;
			var cardData = DB.CardDataRepository.GetCardData(card);
			instance.Set(cardData, card.Level);

			var assistant = instance.transform.FindChildByPath<MVUIAssistant>("HitBox");
			// Removes the MVUIAssistant component on the card's HitBox child.
			UnityEngine.Object.Destroy(assistant);

			var cardViewTransform = instance.GetComponent<RectTransform>();

			float cardShowDistance;
			{
				var cardSize = cardViewTransform.GetWorldSize();
				cardShowDistance = cardSize.y;
				float fovY = this.gameCamera.fieldOfView * 0.5f;
				// Distance = card height / tan(half FOV), so the visible half-height equals the
				// card height and the card fills half the view. E.g. FOV 60° gives tan 30° ≈ 0.577
				// and a 2-unit card sits about 3.46 units away, raised by an eighth of its height.
				float outterM = cardShowDistance / Mathf.Tan(Mathf.Deg2Rad * fovY);

				cardViewTransform.position = this.gameCamera.transform.position + this.gameCamera.transform.forward * outterM + this.gameCamera.transform.up * cardShowDistance / 8;
			}

			var canvGroup = cardViewTransform.GetOrAddComponent<CanvasGroup>();


			canvGroup.alpha = 0;
			var resultScreenCardAppearSequence = DOTween.Sequence();
			var appearingTweener = DOTweenEx.ToFloat(0.0f, 1.0f, msg.CardAppearDuration, t =>
			{
				canvGroup.alpha = t;
			});

			resultScreenCardAppearSequence.Append(appearingTweener);
			resultScreenCardAppearSequence.AppendIntervalFix(msg.CardHoldDuration);
			resultScreenCardAppearSequence.AppendCallbackFix(() =>
			{
				var cardDestroyEffect = CommonTools.DirectorTool.PlayOnce("Prefabs/FX001/Fx_Duel_CardDestroy_TypeC",
																		  cardViewTransform,
																		  isLocal: true);

				RectTransform cardDestroyEffectRect = cardDestroyEffect.GetOrAddComponent<RectTransform>();
				cardDestroyEffectRect.anchoredPosition3D = new Vector3(x: 0f, y: 13f, z: 0f);
				cardDestroyEffectRect.localScale = Vector3.one * 3.38f;
				// The effect is moved to the card's parent so it survives when the card object is
				// destroyed at the end.
				cardDestroyEffect.transform.SetParent(cardViewTransform.parent);
			});
			resultScreenCardAppearSequence.AppendIntervalFix(msg.CardCrackDuration);
			resultScreenCardAppearSequence.Append(canvGroup.DOFade(0.0f, msg.CardFadeOutDuration));
			resultScreenCardAppearSequence.OnComplete(() => { UnityEngine.Object.Destroy(instance.gameObject); });

			Presentation.Holder.Add(resultScreenCardAppearSequence);
		}
		#endregion

		#region SlotMachine

		[Handler]
		private void OnHandle(Presentation.SpinWheelMessage msg)
		{
			// Only the local player's spin shows the button and starts a visible timer; when the
			// timer runs out StopSpinWheelMessage is dispatched, which ends the phase.
			if (msg.Player != this.MyPlayerNo)
				return;

			this.slotMachineButton.SetActive(true);

			this.StartSlotMachineTimer(msg.Player, SlotMachineTimer.PickWaitTime, showTimer: true, stopAction: () =>
			{
				Presentation.StopSpinWheelMessage stop = new Presentation.StopSpinWheelMessage();
				stop.Player = msg.Player;
				stop.Dispatch();
			});
		}

		/// <summary>
		/// Wraps the timer in an execution so it runs through the presentation interpreter; without
		/// an interpreter nothing starts.
		/// </summary>
		private void StartSlotMachineTimer(PlayerNo playerNo, float time, bool showTimer, Action stopAction)
		{
			List<EvtaRel.Duel.Execution.IExecution> executions = new List<EvtaRel.Duel.Execution.IExecution>();
			executions.Add(new EvtaRel.Duel.Execution.StartSlotMachineTimer(playerNo, time, showTimer, stopAction));

			var presentationInterpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();
			if (presentationInterpreter != null)
			{
				presentationInterpreter.AddPresentation(executions);
			}
		}

		[Handler("Front UI Layer/SlotMachineButton")]
		void OnSlotMachineButtonClicked(MVUIInputModule.MVUIDown msg)
		{
			EndSlotSpinningPhase();
		}

		[Handler]
		private void OnHandle(Presentation.StopSpinWheelMessage msg)
		{
			if (msg.Player != this.MyPlayerNo)
				return;

			EndSlotSpinningPhase();
		}

		/// <summary>
		/// Queues StopSlotMachine straight into DuelModule without a validity check, hides the
		/// button and stops the turn timer.
		/// </summary>
		private void EndSlotSpinningPhase()
		{
			this.duelModule.AddDuelAction(new EvtaRel.Duel.Action.StopSlotMachine(MyPlayerNo, this.phase, 0, 0));
			this.slotMachineButton.SetActive(false);

			SlotMachineTimer timer = GameSystem.FindModule<SlotMachineTimer>();
			timer.StopTurnTimer();
		}


		/// <summary>
		/// Uses the PVP or PVE slot-machine module's duel depending on the duel type, and sends
		/// each player's wheel to the presentation as name and level pairs.
		/// </summary>
		private void InitializeCardWheel()
		{
			EvtaRel.Duel.SlotMachineDuel duel = null;
			if (DuelTypeExtMethod.IsPvp(this.Duel.DuelType))
			{
				SlotMachinePvpModule slotMachinePvpModule = GameSystem.FindModule<SlotMachinePvpModule>();
				duel = slotMachinePvpModule.Duel as EvtaRel.Duel.SlotMachineDuel;
			}
			else
			{
				SlotMachinePveModule slotMachinePveModule = GameSystem.FindModule<SlotMachinePveModule>();
				duel = slotMachinePveModule.Duel as EvtaRel.Duel.SlotMachineDuel;
			}

			foreach (var playerNo in EvtaRel.Duel.Duel.GetPlayerNoList())
			{
				var cardWheel = duel.GetCardWheel(playerNo);

				List<CardInfo> deck = new List<CardInfo>();
				foreach (var c in cardWheel.GetCardList())
				{
					deck.Add(new CardInfo(c.Name, c.Level));
				}

				Presentation.SetCardWheelMessage set = new Presentation.SetCardWheelMessage();
				set.Player = playerNo;
				set.Deck = deck;
				set.Dispatch();
			}
		}
		#endregion

		/// <summary>
		/// Filled in place by OnQuery with the effect range for a card aimed at MainTarget.
		/// </summary>
		public class GetEffectRangeQuery : QueryBase
		{
			public SlotEnum MainTarget;
			public CardDesc CardDesc;
			public List<Slot> EffectRange;
			public List<Slot> NoEffectRange;

		}

		/// <summary>
		/// Filled in place by OnQuery with the valid and invalid slots for CardID.
		/// </summary>
		public class GetValidSlotQuery : QueryBase
		{
			public int CardID;
			public List<Slot> ValidSlots;
			public List<Slot> InvalidSlots;
		}

		/// <summary>
		/// Dispatched one interval after the last row of a sweep; handled by the SweepDoneMessage
		/// handler.
		/// </summary>
		public class SweepDoneMessage : Presentation.PresentationMessageBase
		{
			public PlayerNo PlayerNo;
		}

		public class SetInputBlockMessage : Presentation.PresentationMessageBase
		{
			/// <summary>
			/// Defaults to true, so a message sent without setting it blocks input.
			/// </summary>
			public bool InputBlock = true;
		}

		public class SetDetailCardPopupPermissionMessage : Presentation.PresentationMessageBase
		{
			public bool IsDetailCardPopupPermitted;
		}

		/// <summary>
		/// Lets other code queue an action through AddAction with its validity check.
		/// </summary>
		public class AddActionMessage : MessageBase
		{
			public EvtaRel.Duel.Action.DuelActionBase Action;
		}

		/// <summary>
		/// Carries the card ID whose slot gets move recommendations.
		/// </summary>
		public class UpdateMoveRecommendationMessage : MessageBase
		{
			public int CardId;
		}

		/// <summary>
		/// States of the slot-event FSM; the methods named Default, Pushed, Drag and SlotDontCare
		/// are its handlers.
		/// </summary>
		private enum SlotEventState
		{
			Default,
			Pushed,
			Drag,
			SlotDontCare
		}
		#region Material

		/// <summary>
		/// Created in the constructor and set up in InitializeDuel; UpdateUserInput advances it and
		/// OnUnregistering cleans it up.
		/// </summary>
		readonly FSM<SlotEventState> slotEventFSM;

		#endregion

	}
}
