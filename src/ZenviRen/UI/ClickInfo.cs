/*
 * Holds the state of one card click. Click records the card, its index and the time. Pick and
 * Release return copies with one more flag set and leave the given instance unchanged. NonClick
 * builds a fresh empty state whose ClickTime is -1.
 */
using UnityEngine;

namespace ZenviRen.UI
{
	internal class ClickInfo
	{
		private bool isClicked;
		private Transform selectedCard;
		private bool isPicked = false;
		private bool isReleased = false;
		private float clickTime;
		private int index;

		private ClickInfo(Transform selectedCard, int index)
		{
			this.selectedCard = selectedCard;
			this.index = index;
			this.isClicked = true;
			this.isPicked = false;
			this.isReleased = false;
			// Time.time counts seconds since the game started, so comparing it with a later
			// reading gives how long ago the click began.
			this.clickTime = Time.time;
		}

		private ClickInfo(ClickInfo info)
		{
			selectedCard = info.selectedCard;
			index = info.index;
			this.isClicked = info.isClicked;
			this.isPicked = info.isPicked;
			this.isReleased = info.isReleased;
			this.clickTime = info.clickTime;
		}

		/// <summary>
		/// index keeps its default of 0, so Index alone does not tell an empty state from a click
		/// on index 0. Check IsClicked for that.
		/// </summary>
		private ClickInfo()
		{
			selectedCard = null;
			this.isClicked = false;
			this.isPicked = false;
			this.isReleased = false;
			clickTime = -1f;
		}

		public bool IsClicked { get { return isClicked; } }
		public Transform SelectedCard { get { return selectedCard; } }
		public bool IsPicked { get { return isPicked; } }
		public bool IsReleased { get { return isReleased; } }
		public float ClickTime { get { return clickTime; } }
		public int Index { get { return index; } }

		public static ClickInfo NonClick { get { return new ClickInfo(); } }

		public static ClickInfo Click(Transform selectedCard, int index)
		{
			return new ClickInfo(selectedCard, index);
		}

		public static ClickInfo Pick(ClickInfo info)
		{
			// Copies every field, so IsPicked on the result is true and all other state matches
			// the input.
			ClickInfo newInfo = new ClickInfo(info);
			newInfo.isPicked = true;
			return newInfo;
		}

		public static ClickInfo Release(ClickInfo info)
		{
			ClickInfo newInfo = new ClickInfo(info);
			newInfo.isReleased = true;
			return newInfo;
		}
	}
}
