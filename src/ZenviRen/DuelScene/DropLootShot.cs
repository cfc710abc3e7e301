/*
 * Two zero-length loot shots. A drop plays the leader loot effect and the slot drop message
 * together. A recover posts only the slot drop message, with no leader effect.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Data;
	using ZenviRen.Presentation;
	using EvtaRel;
	using static EvtaRel.Duel.Execution.ConsumeLoot;

	public class DropLootShot : PresentationShotBase
	{
		public DropLootShot(PlayerNo playerNo, SlotEnum slotEnum, string lootId, int itemCount)
		{
			this.messages.Add(this.duration, new PlayLeaderLootEffectMessage { Player = playerNo, LootId = lootId });
			this.messages.Add(this.duration, new DropLootMessage { SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });
		}
	}
	
	public class RecoverLootShot : PresentationShotBase
	{
		public RecoverLootShot(SlotEnum slotEnum, string lootId, int itemCount)
		{
			this.messages.Add(this.duration, new DropLootMessage { SlotEnum = slotEnum, LootId = lootId, ItemCount = itemCount });
		}
	}
}
