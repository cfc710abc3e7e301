/*
 * Melee whirlwind slash built in three steps. The Start prefab plays twice on the attacker at
 * EffectStartTime, once at each side pivot. A slash message then goes toward the defender at
 * SlashStartTime, and two hit prefabs play at HitStartTime, which is also the reported hit timing.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 가모라 호쾌한 회오리 전투
	/// 
	/// 나중에 다른 일반화 방식 전투가 생기면 이 안에 구현한 슬래시모션 코드를
	/// SlashCombatShotBase나 SlashCombatShot에 구현해도 좋겠다.
	/// </summary>
	public class GamoraBlackVoltexCombatShot : MeleeCombatShotBase
	{
		public GamoraBlackVoltexCombatShot( CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender )
			: base( data, attacker, defender )
		{
			var prefab = data.Prefab;
			var timing = data.Timing;

			TriggerMessage.PlayPrefabAt( messages, timing[ "EffectStartTime" ], attacker, prefab[ "Start" ], prefab["LeftPivot"]   );
			TriggerMessage.PlayPrefabAt( messages, timing[ "EffectStartTime" ], attacker, prefab[ "Start" ], prefab[ "RightPivot" ] );

			// This adds the timing entry to the base's value instead of replacing it; for example,
			// a base value of 0.1 plus 0.3 gives 0.4.
			AttackStartTime += timing[ "AttackStartTime" ];

			messages.Add( timing[ "SlashStartTime" ], new SlashCombatMessage()
			{
				Data = data,
				From = attacker.GetSlot(),
				TargetPosition = defender.GetTargetPosition()
			} );

			TriggerMessage.PlayPrefab( messages, timing[ "HitStartTime" ], defender, prefab[ "Hit1" ] );
			TriggerMessage.PlayPrefab( messages, timing[ "HitStartTime" ], defender, prefab[ "Hit2" ] );
		}

		public override float GetHitTiming()
		{
			return Data.Timing[ "HitStartTime" ];
		}
	}
}
