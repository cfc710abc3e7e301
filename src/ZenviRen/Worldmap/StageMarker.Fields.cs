using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.Worldmap
{
	internal partial class StageMarker
	{
		GameObject currentObj;
		GameObject lockedObj;
		GameObject unlockedObj;
		GameObject lightObj;

		/// <summary>
		/// The lines leading to the marker, as shown when it is enabled and when it is not.
		/// </summary>
		List<GameObject> lineOns;
		List<GameObject> lineOffs;

		CampaignStageData stageData;
	}
}
