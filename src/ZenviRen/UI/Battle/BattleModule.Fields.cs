using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.Battle
{
	public partial class BattleModule
	{
		/// <summary>
		/// The mode banners of the battle menu; each holds its start button and sits in the
		/// menu's list.
		/// </summary>
		[SceneObject("SpecialMission")]
		GameObject specialMission;
		[SceneObject("AIPractice")]
		GameObject aiBanner;
		[SceneObject("Challenge")]
		GameObject challengeBanner;
		[SceneObject("RandomPVP")]
		GameObject randomPVPBanner;
		[SceneObject("AdvancedArena")]
		GameObject advancedArenaBanner;
		[SceneObject("RankPVP")]
		GameObject rankPVPBanner;
	}
}
