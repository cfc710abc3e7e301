using System.Collections.Generic;
using ZenviRen.DeckEditor;
using UnityEngine;

namespace ZenviRen.UI
{
	public partial class DeckEditorHand
	{
		/// <summary>
		/// While set, UpdatePositions leaves the cards where they are.
		/// </summary>
		private bool updateLock;

		/// <summary>
		/// The hand's cards in their sibling order.
		/// </summary>
		private List<CardElement> cards;

		/// <summary>
		/// The card objects and cards by the card-list index they were added with.
		/// </summary>
		private Dictionary<int, Transform> indexTransformDictionary;
		private Dictionary<int, CardElement> indexCardDictionary;

		private GameObject csPrefab;
		private float originalCenterAngle;
		private Canvas handCanvas;
	}
}
