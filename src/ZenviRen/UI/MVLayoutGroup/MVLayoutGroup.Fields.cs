using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.MVLayoutGroup
{
	public partial class MVLayoutGroup
	{
		/// <summary>
		/// Each child with the size it last reported.
		/// </summary>
		List<KeyValuePair<GameObject, Vector2>> childList;
	}
}
