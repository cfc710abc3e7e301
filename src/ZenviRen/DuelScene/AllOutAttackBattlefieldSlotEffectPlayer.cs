/*
 * Receives slot-effect messages and spawns the given prefab as a child of the character standing
 * in a battlefield slot. The handler chooses a playable-director timeline or a plain effect by the
 * message flag. Both paths look up the slot's character through the battlefield module and stop
 * silently when the path is empty or no character is there. Spawned objects are moved to last
 * sibling so they draw above the character's other children.
 */
using ZenviRen.CommonTools;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.Utilities;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    // 전장 위치의 슬롯 위에 이펙트를 생성하는 역할을 담당
    // 각각의 슬롯(캐릭터) 위에 이펙트가 배치됨.
    // 타임라인 이펙트는 캐릭터 자식으로 붙음
    // 이펙트 출력은 message로 bool값 타임라인 의 유무와 string 경로를 받음.

    class AllOutAttackPlaySlotEffectMessage : MessageBase
    {
        public string PrefabPath;
        public bool IsTimelinePrefab;

        /// <summary>
        /// The slot whose character becomes the parent of the effect.
        /// </summary>
        public SlotEnum SlotEnum;
    }

    class AllOutAttackBattlefieldSlotEffectPlayer : AllOutAttackSubModule
    {
        BattlefieldModule battlefieldModule;
        Transform characterLayer;

        public AllOutAttackBattlefieldSlotEffectPlayer(BattlefieldModule battlefieldModule, Transform characterLayer)
        {
            this.battlefieldModule = battlefieldModule;
            this.characterLayer = characterLayer;
        }


        /// <summary>
        /// 캐릭터 위치에 타임라인 모드 이펙트 스폰
        /// </summary>
        private void SpawnTimelineEffectAtCharacter(string prefabPath, SlotEnum slotEnum)
        {
            Transform characterTransform = GetCharacterTransform(slotEnum);

            if (characterTransform == null)
            {
                return;
            }

            if (prefabPath.IsNullOrEmpty() == false)
            {
                // Spawned under the character so the timeline follows it; it is played explicitly
                // after being moved to the end of the sibling list.
                var playableDirectorHelper = DirectorTool.PlayOnce(prefabPath, characterTransform, null, null, true);
                playableDirectorHelper.gameObject.transform.SetAsLastSibling();
                playableDirectorHelper.Play();
            }
        }

        /// <summary>
        /// 캐릭터 위치에 이펙트 프리팹 스폰
        /// </summary>
        private void SpawnEffectAtCharacter(string prefabPath, SlotEnum slotEnum)
        {
            // slot을 체크하여 .. 그 위에 생성하라는 형태
            Transform characterTransform = GetCharacterTransform(slotEnum);

            if (characterTransform == null)
            {
                return;
            }
            if (prefabPath.IsNullOrEmpty() == false)
            {
                var effect = EffectTool.PlayOnce(prefabPath, characterTransform, true);
                // When no effect comes back, nothing more is done.
                if (effect != null)
                {
                    // 앞으로 가져오기
                    effect.gameObject.transform.SetAsLastSibling();
                }
            }
        }

        private Transform GetCharacterTransform(SlotEnum slotEnum)
        {
            Character character = GetSlotCharacter(slotEnum);
            // Null when the slot is missing or empty, which both spawn methods treat as nothing to
            // spawn on.
            return character != null ? character.transform : null;
        }

        // 슬롯의 캐릭터를 가져옴
        private Character GetSlotCharacter(SlotEnum slotEnum)
        {
            // 슬롯 받아옴.
            Slot slot = battlefieldModule.GetSlot(slotEnum);

            if (slot != null)
            {
                return slot.Character;
            }

            return null;
        }

        [Handler]
        private void OnMessage(AllOutAttackPlaySlotEffectMessage msg)
        {
            // Messages with an empty path are dropped before any slot lookup.
            if (msg.PrefabPath.IsNullOrEmpty() == false)
            {
                if (msg.IsTimelinePrefab == true)
                {
                    SpawnTimelineEffectAtCharacter(msg.PrefabPath, msg.SlotEnum);
                }
                else
                {
                    SpawnEffectAtCharacter(msg.PrefabPath, msg.SlotEnum);
                }
            }
        }
    }
}
