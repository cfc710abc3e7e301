using UnityEngine;

namespace ZenviRen.UI.DeckEditor
{
	public partial class ContentsDeckEditorUI
	{
		/// <summary>
		/// The parts shown for slot-machine decks and for Lab Arena decks.
		/// </summary>
		[Melvezo.SceneObject("./SlotPVP")]
		private GameObject slotPVP;
		[Melvezo.SceneObject("./LabArena")]
		private GameObject labArena;
	}
}
