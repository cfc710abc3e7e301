using UnityEngine;
using ZenviRen.DuelScene;

namespace ZenviRen.UI.DeulResult
{
	public partial class DuelResultUI
	{
		/// <summary>
		/// The battlefields' backgrounds, of which the stage's is shown behind the result; the first
		/// is the empty one.
		/// </summary>
		[SerializeField] private BattlefieldBackground battlefieldBackground;
	}
}
