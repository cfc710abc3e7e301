/*
 * Sets the all-out attack presentation options on AllOutAttackOptionModule as soon as the shot is
 * constructed, not when it plays; it adds no messages and no duration.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using Melvezo;
	using UnityEngine;

	internal class CustomizeBattleLineAttackShot : PresentationShotBase
	{
		public CustomizeBattleLineAttackShot(bool useLeaderPopup, bool useGroupPanel, bool useSideCutIn, bool useLastCutIn, bool active)
		{
			AllOutAttackOptionModule battlelineOptionModule = GameSystem.FindModule<AllOutAttackOptionModule>();

			// LockOption takes the active flag; the four option flags below are set whatever its
			// value.
			battlelineOptionModule.LockOption = active;
			battlelineOptionModule.SetOption(BattlelineAttackType.UseLeaderPopup, useLeaderPopup);
			battlelineOptionModule.SetOption(BattlelineAttackType.UseGroupPanel, useGroupPanel);
			battlelineOptionModule.SetOption(BattlelineAttackType.UseSideCutIn, useSideCutIn);
			battlelineOptionModule.SetOption(BattlelineAttackType.UseLastCharacterPanel, useLastCutIn);
		}
	}
}
