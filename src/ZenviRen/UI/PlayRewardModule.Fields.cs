using UnityEngine;
using Melvezo;

namespace ZenviRen.UI
{
	public partial class PlayRewardModule
	{
		/// <summary>
		/// The row the reward slots are laid in, on the result screen.
		/// </summary>
		[SceneObject("MainUILayoutCanvas/PlayReward/Product")]
		private GameObject product;

		/// <summary>
		/// The "+" copied between the money slots and the card slots.
		/// </summary>
		[SceneObject("MainUILayoutCanvas/PlayReward/PlusSlot")]
		private GameObject plusSlotPrefab;
	}
}
