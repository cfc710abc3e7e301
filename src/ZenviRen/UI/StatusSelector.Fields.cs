using System;
using UnityEngine;

namespace ZenviRen.UI
{
	internal partial class Property
	{
		/// <summary>
		/// The object this entry drives.
		/// </summary>
		[SerializeField]
		private GameObject target;
	}
}
