using UnityEngine;

namespace ZenviRen.UI.Shop
{
	public partial class RandomBoxDetailPopup
	{
		/// <summary>
		/// The money held (icon and its backing), the layout around the box, the list of the
		/// box's featured cards with the frame of a featured box (purple) or a plain one (green),
		/// and the buy buttons.
		/// </summary>
		[SerializeField] private GameObject moneyIcon;
		[SerializeField] private GameObject moneyIconBG;
		[SerializeField] private GameObject cardLayout;
		[SerializeField] private GameObject probabilityCardList;
		[SerializeField] private GameObject frameGreen;
		[SerializeField] private GameObject framePurple;
		[SerializeField] private RectTransform buttonGroup;
	}
}
