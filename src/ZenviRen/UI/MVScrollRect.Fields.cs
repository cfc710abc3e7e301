using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI
{
	public partial class MVScrollRect
	{
		/// <summary>
		/// The slot copied once per row under content; each visible item sits in its row's slot.
		/// </summary>
		[SerializeField] GameObject slotSample;
		/// <summary>
		/// The item copied when the pool has none to reuse.
		/// </summary>
		[SerializeField] GameObject itemSample;
		List<GameObject> slotList;
		Rect slotRect;
	}
}
