using UnityEngine;

namespace ZenviRen.UI.SpecialMission
{
	public partial class InstantCompleteScrollItem
	{
		/// <summary>
		/// The separator above every row but the first.
		/// </summary>
		[SerializeField] private GameObject line;
	}
}
