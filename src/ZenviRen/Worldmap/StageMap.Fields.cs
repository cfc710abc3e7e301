/*
 * Holds the inspector-assigned references of a stage map page: the stage scroll list, previous and
 * next buttons, chapter and location labels, and background image.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

namespace ZenviRen.Worldmap
{
	public partial class StageMap
	{
		/// <summary>
		/// The page's stages, one StageInfoScrollItem each.
		/// </summary>
		[SerializeField] MVScrollRect scrollRect;
		[SerializeField] Button prevButton;
		[SerializeField] Button nextButton;
		[SerializeField] Text chapterText;
		[SerializeField] Text worldLocationText;
		[SerializeField] Text locationText;
		[SerializeField] Image stageBackground;
	}
}
