using Melvezo;
using ZenviRen.Localization;

namespace ZenviRen
{
	public partial class LaboratoryContentsButton
	{
		/// <summary>
		/// The mode's start and end dates.
		/// </summary>
		[SceneObject("./Text_StartDate")]
		TextTranslator startDateText;
		[SceneObject("./Text_EndDate")]
		TextTranslator endDateText;
	}
}
