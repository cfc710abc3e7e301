using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.MVLayoutGroup
{
	public partial class MVLayoutGroup
	{
		/// <summary>
		/// Each child with the height it was last given.
		/// </summary>
		List<KeyValuePair<GameObject, float>> childList;
	}
}
