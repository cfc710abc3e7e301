using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.SpecialMission
{
	public partial class InstantCompleteResultPopup_new
	{
		/// <summary>
		/// The stage's chapter and order, and the second button's ticket count, as numbers in
		/// their texts.
		/// </summary>
		[SerializeField] private TextTranslator stageText;
		[SerializeField] private TextTranslator button2Text;
	}
}
