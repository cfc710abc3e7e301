using Melvezo;
using UnityEngine;

namespace ZenviRen.Cutscene
{
	public partial class AboutCharacter
	{
		/// <summary>
		/// The character's line, shown beside the character on the character tab.
		/// </summary>
		[SceneObject("./BubbleGroup/SpeechBubble")] private SpeechBubble speechBubble;
		[SceneObject("./BubbleGroup")] private GameObject bubbleGroup;
		[SceneObject("./ViewIllustButtonGroup")] private GameObject viewIllustButtonGruop;

		/// <summary>
		/// The profile's rows, each hidden when the card has nothing for it.
		/// </summary>
		[SceneObject("./CharacterInfoList/RealNameGroup")] private GameObject realNameGroup;
		[SceneObject("./CharacterInfoList/BaseOfOperationGroup")] private GameObject baseOfOperationGroup;
		[SceneObject("./CharacterInfoList/PowersGroup")] private GameObject powersGroup;

		/// <summary>
		/// Hidden while the illustration is captured for sharing or saving, and the caption
		/// shown instead.
		/// </summary>
		[SceneObject("./TabUIGroup")] private GameObject turnOffObj1;
		[SceneObject("./TouchToClose")] private GameObject turnOffObj2;
		[SceneObject("./RelativeCardsScrollRect")] private GameObject turnOffObj3;
		[SceneObject("./CaptureGroup")] private GameObject turnOnObj1;
	}
}
