using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.DeckEditor
{
	public partial class DeckEditorUI
	{
		/// <summary>
		/// The binder's viewport takes its drags; the two drag areas take drops.
		/// </summary>
		[SceneObject("./BinderContainer/ScrollRect/Viewport")]
		private GameObject binderViewport;

		[SceneObject("./BinderContainer/DragArea")]
		private GameObject binderDragArea;

		[SceneObject("./DeckContainer/DragArea")]
		private GameObject deckDragArea;

		/// <summary>
		/// The drag area the carried card was picked up from: binderDragArea or deckDragArea.
		/// </summary>
		private GameObject selectedGroup;
	}
}
