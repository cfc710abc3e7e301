/*
 * Melee shot that queues an arm message at ArmStartTime, passing along its extra PlayerNo
 * argument, then plays the Hit prefab on the defender at OnHitStart.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// [닥터 옥토퍼스]
	/// 일반화 방식
	/// 츩츩 촉수촉수
	/// </summary>
	public class DoctorOctopusCombatShot : MeleeCombatShotBase
	{
		public DoctorOctopusCombatShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender, PlayerNo myPlayerNo )
			: base( data, attacker, defender )
		{
			// This is only a local alias, so adding to timeline adds to messages.
			TimelineList<PresentationMessageBase> timeline = messages;

			timeline.Add( data.Timing["ArmStartTime"], new DoctorOctopusCombatMessage()
			{
				Data = data,
				From = attacker.GetSlot(),
				Defender = defender,
				MyPlayerNo = myPlayerNo
			} );

			TriggerMessage.PlayPrefab( messages, OnHitStart, defender, data.Prefab["Hit"] );
		}
	}
}
