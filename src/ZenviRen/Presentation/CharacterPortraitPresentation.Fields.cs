using System.Collections.Generic;
using ZenviRen.AssetBundle.DownloadPresentation;
using UnityEngine;

namespace ZenviRen.Presentation {
	public partial class CharacterPortraitPresentation {
		/// <summary>
		/// The layer object, its direct children (shown and hidden together), and the portraits
		/// under it, in reverse hierarchy order.
		/// </summary>
		readonly GameObject presentationGameObject;
		GameObject[] children;
		List<SwappablePortrait> swappableIllustPortraits;
		List<SwappablePortrait> swappableBackgroundPortrait;
	}
}
