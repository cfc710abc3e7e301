/*
 * Declares non-targeted character messages and slot-scoped field messages: removal, movement,
 * swaps, mutual combat, notices, slot locks, cosmic cube drops and loot transfers. Character
 * messages derive from CardIdMessageBase and slot-bound ones from SlotMessageBase.
 * FireLootToLeaderMessage instead carries its own slot and player, and PlayLeaderLootEffectMessage
 * uses the player base. MoveCharacterMessage carries a delegate that builds a DOTween Tween from a
 * character and a Vector3 position, so the motion itself is supplied by the sender.
 */
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Presentation
{
    // 논타겟 캐릭터, 타겟이 없는 모션, 상태변화 등
    public class RemoveCharacterMessage : CardIdMessageBase
    {
        public SlotEnum SlotEnum;
        /// <summary>
        /// Defaults to true, so a removal keeps its presentation flag on unless the sender clears
        /// it.
        /// </summary>
        public bool PlayPresentation = true;
    }

    public class MoveCharacterMessage : CardIdMessageBase
    {
        /// <summary>
        /// Stays null unless set; when set, it takes the moving character and a Vector3 position
        /// and returns a Tween.
        /// </summary>
        public System.Func<ZenviRen.DuelScene.Character, UnityEngine.Vector3, DG.Tweening.Tween> MoveAction;
        public SlotEnum StartSlotEnum;
        public SlotEnum TargetSlotEnum;
    }
    
    public class OnMoveCompleteMessage : CardIdMessageBase {}

    public class SwapCharacterMessage : CardIdMessageBase
    {
        public int EndCardId;
        public SlotEnum StartSlotEnum;
        public SlotEnum EndSlotEnum;
    }

    public class SwapCharacterTriggerMessage : CardIdMessageBase
    {
        public int EndCardId;
        public string SourceName;
        public EvtaRel.Data.TriggerType TriggerType;
        public SlotEnum StartSlotEnum;
        public SlotEnum EndSlotEnum;
    }

    // 캐릭터끼리 교전 연출.
    public class CharacterCombatEachOtherMessage : CardIdMessageBase
    {
        public MeleeAttack CharacterAPresentationData;
        public System.Action CharacterAOnHitAction;
        public MeleeAttack CharacterBPresentationData;
        public System.Action CharacterBOnHitAction;
        /// <summary>
        /// Both combat slots are plain ints, unlike the SlotEnum fields on the swap messages, so
        /// callers must convert.
        /// </summary>
        public int StartSlotEnum;
        public int TargetSlotEnum;
        /// <summary>
        /// Defaults to true, like the same flag on CharacterMeleeAttackMessage.
        /// </summary>
        public bool ShowRedBlink = true;
    }

    public class NoticeUpdateMessage : SlotMessageBase
    {
        public int NoticeCount;
        public CardDesc Card;
        public PlayerNo playerNo;
        public bool IsETB;
    }
    
    public class UpdateSlotLockMessage : SlotMessageBase
    {
        public CardDesc Card;
        public bool IsLocked;
    }
    
    public class DropCosmicCubeMessage : SlotMessageBase
    {
        public PlayerNo playerNo;
        public int       ShardCount;
        /// <summary>
        /// The cube state uses the enum nested in the DropCosmicCube execution type.
        /// </summary>
        public EvtaRel.Duel.Execution.DropCosmicCube.CubeState   State;
        public bool      CreateImmediately;
    }
    
    public class SetCosmicCubeShardCountMessage : SlotMessageBase
    {
        public int shardCount;
    }
    
    public class DropLootMessage : SlotMessageBase
    {
        public string LootId;
        public int ItemCount;
    }

    public class ConsumeLootMessage : SlotMessageBase
    {
        public string LootId;
        public int ItemCount;
    }

    public class FireLootToLeaderMessage : PresentationMessageBase
    {
        public SlotEnum SlotEnum;
        public PlayerNo PlayerNo;
        public string LootId;
        public int ItemCount;
    }

    public class PlayLeaderLootEffectMessage : PlayerMessageBase
    {
        public string LootId;
    }

    public class SetCharacterControllerMessage : CardIdMessageBase
    {
        public CardDesc Card;
        public PlayerNo NewController;
    }
}
