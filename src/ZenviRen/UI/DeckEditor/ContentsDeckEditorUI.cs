/*
 * Deck-editor panel that shows the section for the current duel type and enables the start button
 * only while the deck is valid. A click on the start button dispatches a StartDuel message
 * carrying the stored duel type, and the rank button asks for the rank popup.
 */
using ZenviRen.Sound;
using EvtaRel.Duel;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
	public partial class ContentsDeckEditorUI : MVUIPartBehaviour
	{
		public class Initialize : Melvezo.MessageBase
		{
			public DuelType DuelType;
		}

		public class StartDuel : Melvezo.MessageBase
		{
			public DuelType DuelType;
		}
		
		public class ShowLabArenaRankPopup : Melvezo.MessageBase
		{
		}

		[Melvezo.SceneObject("./LabArenaRankButton")]
		private Button labArenaRankButton;
		[Melvezo.SceneObject("./StartButton")]
		private Button startButton;

		private DuelType duelType;

		protected override void Awake()
		{
			base.Awake();

			startButton.onClick.AddListener(OnStartDuel);

			labArenaRankButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, startButton.gameObject);

				new ShowLabArenaRankPopup().Dispatch();
			});
		}

		[Melvezo.Handler]
		private void Handler(Initialize msg)
		{
			// Kept so that OnStartDuel sends the same duel type this panel was initialised with.
			duelType = msg.DuelType;

			slotPVP.SetActive(false);
			labArena.SetActive(false);
			
			// SlotPVE and SlotPVP both show slotPVP; any other duel type leaves both sections
			// hidden.
			switch (duelType)
			{
				case DuelType.SlotPVE:
					slotPVP.SetActive(true);
					break;
				case DuelType.SlotPVP:
					slotPVP.SetActive(true);
					break;
				case DuelType.LabArena:
					labArena.SetActive(true);
					break;
			}
		}

		[Melvezo.Handler]
		private void Handler(DeckValidHelper.UpdateDeckValid msg)
		{
			// Any result other than Valid disables the start button.
			startButton.interactable = msg.DeckValidType == DeckValidType.Valid;
		}
		
		private void OnStartDuel()
		{
			SoundModule.PlayUISound(UISound.Click, startButton.gameObject);

			var startDuelReq = new StartDuel();
			startDuelReq.DuelType = duelType;
			startDuelReq.Dispatch();
		}
	}
}
