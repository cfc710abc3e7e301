/*
 * Plays a direct attack on a leader: a side cut-in, then the factory's combat shot merged at 0.55
 * s and a camera shake at its hit, then a 0.6 s tail. With a hit timing of 0.4 the shake lands at
 * 0.95 and the shot lasts 1.55.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using EvtaRel.Duel;
	using EvtaRel.Duel.Execution;
	using UnityEngine;
	
	public class CommonSideCutInMessage : PresentationMessageBase
	{
		public string CardName;
		public bool IsRightSide;
		public bool IsMyAttack;
	}

	internal class DirectLeaderAttackShot : PresentationShotBase
	{
		/// <summary>
		/// Shared by every instance and flipped after each cut-in, so consecutive attacks alternate
		/// sides.
		/// </summary>
		public static bool IsRight = false;

		public DirectLeaderAttackShot(CombatPerSlotLeaderResult combatPerSlotLeaderResult, bool isMyAttack)
		{
			this.messages.Add(this.duration, new CommonSideCutInMessage
			{
				CardName = combatPerSlotLeaderResult.Attacker.CardName,
				IsRightSide = IsRight,
				IsMyAttack = isMyAttack
			});
			IsRight = !IsRight;
			this.duration += 0.55f;
			
			CombatShotFactory combatShotFactory = Melvezo.GameSystem.FindModule<CombatShotFactory>();
			CombatShotBase shot = combatShotFactory.CreateShot(combatPerSlotLeaderResult, false);
			
			this.Merge(shot, this.duration);
			this.duration += shot.GetHitTiming();
			
			//카메라 떨림
			TriggerMessage.PlayCameraShake(this.messages, this.duration, 0.3f, 0.3f, 60);

			this.duration += 0.6f;
		}
	}
}
