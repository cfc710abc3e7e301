/*
 * Consumes loot from a slot. The consume and fire-to-leader messages start together, and the
 * leader loot effect starts once the OnScreen projectile duration has passed. A fixed 0.8 s tail
 * follows.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using static ZenviRen.Data.DB;
	using ZenviRen.Presentation;
	using EvtaRel;
	using static EvtaRel.Duel.Execution.ConsumeLoot;

	public class ConsumeLootShot : PresentationShotBase
	{
		public ConsumeLootShot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
		{
			this.messages.Add(this.duration, new ConsumeLootMessage { SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });

			this.messages.Add(this.duration, new FireLootToLeaderMessage { PlayerNo = playerNo, SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });
			this.duration += PresentationDataRepository.Data.ProjectileData.GetData(ProjectileType.OnScreen, false).Duration;

			this.messages.Add(this.duration, new PlayLeaderLootEffectMessage { Player = playerNo, LootId = lootId });
			// Time left for the leader loot effect before the next shot.
			this.duration += 0.8f;
		}
	}
}
