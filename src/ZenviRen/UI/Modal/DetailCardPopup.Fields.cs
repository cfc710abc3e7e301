using UnityEngine;

namespace ZenviRen.UI.Modal
{
	public partial class DetailCardPopup
	{
		/// <summary>
		/// The level-up controls, and the space shown under the card instead of them.
		/// </summary>
		[SerializeField] private GameObject upgradeGroup;
		[SerializeField] private GameObject spaceUnderCard;
	}
}
