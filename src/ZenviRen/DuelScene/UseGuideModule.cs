/*
 * Shows a preview of how an action card is used, on a separate guide battlefield. On a Show
 * message it clears the guide slots, copies the current duel with Clone(), and rebuilds each of
 * the copy's characters in the matching guide slot. It then picks a random valid target for the
 * card, makes every slot in the effect range glow, and runs the card's use action on the copy
 * through PveModule with a guide presentation interpreter. Hide clears the slots and characters
 * and turns the guide objects off. Every later call uses the slot list and character prefab set up
 * in OnRegistered, so registration must come first.
 */
using EvtaRel;
using EvtaRel.Duel.Action;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;
using UnityEngine;
using ZenviRen.Data;
using System;
using ZenviRen.UI;
using AtkPair = System.Collections.Generic.KeyValuePair<EvtaRel.SlotEnum, int>;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 카드의 사용 설명서를 전시합니다.
    /// 전체 카드를 출력하지 않고, 더미를 출력하여 해당 카드의 사용법을 미리 보여줍니다.
    /// </summary>
    public partial class UseGuideModule : Module
    {
        /// <summary>
        /// Message that starts the guide for the card in CardDesc.
        /// </summary>
        public class Show : MessageBase
        {
            public CardDesc CardDesc;
        }

        public class Hide : MessageBase
        {
        }

        private static readonly string DUMMY_CHARACTER_NAME = "SHIELDTrainingDrone";

        [SceneObject("UseGuideRoot/Slots")]
            private Transform slotRoot;
    
        [SceneObject("UseGuideRoot/CharacterLayer")]
            private Transform characterLayer;

        [SceneObject("Front UI Layer/BattlefieldDetailCardPopup")]
            private StatusSelector statusSelector;

        [Injection] // 소속된 DuelSceneGroup
            private DuelSceneMainModule duelScene;

        /// <summary>
        /// A neutral placeholder card built from DUMMY_CHARACTER_NAME, used by the CreateCharacter
        /// overload that takes only a slot.
        /// </summary>
        private CardDesc dummyCardDesc;

        public override void OnRegistered()
        {
            InitializeSlots();
            InitializeFields();
        }

        public override void Update()
        {

        }

        private void InitializeSlots()
        {
            slots = new List<Slot>();

            int index = 0;
            // Slots are indexed 0, 1, 2 … in GetComponentsInChildren order, and each is bound to
            // MyPlayerNo.
            foreach (var slot in slotRoot.GetComponentsInChildren<Slot>())
            {
                slot.Initialize(index, duelScene.MyPlayerNo);
                slots.Add(slot);
                index++;
            }
        }

        private void InitializeFields()
        {
            characterPrefab = BundleResources.Load<Character>("Prefabs/UI/Character");
            dummyCardDesc = new CardDesc(DUMMY_CHARACTER_NAME, 0, 1, PlayerNo.Neutral, 0);
        }

        private void CreateCharacter(SlotEnum slotEnum, CardDesc cardDesc, bool showAppear = true)
        {
            Slot slot = GetSlot(slotEnum);

            if (slot == null)
                return;

            // With showAppear false, the appearance is null and the character appears instantly.
            CharacterAppear appear = showAppear ? CardDataRepository.GetCardPresentationData(cardDesc.Name).Common.Appear : null;
            CreateCharacterInternal(slot, cardDesc, appear);
        }

        private void CreateCharacter(SlotEnum slotEnum, string cardName, bool showAppear = true)
        {
            Slot slot = GetSlot(slotEnum);

            if (slot == null)
                return;

            // Card names not in the repository are skipped silently.
            if (!CardDataRepository.Contains(cardName))
                return;

            // The card is built as neutral, so CreateCharacterInternal does not treat it as
            // MyPlayerNo's.
            CardDesc cardDesc = new CardDesc(cardName, 0, 1, PlayerNo.Neutral, 0);
            CharacterAppear appear = showAppear ? CardDataRepository.GetCardPresentationData(cardName).Common.Appear : null;
            CreateCharacterInternal(slot, cardDesc, appear);
        }

        private void CreateCharacter(SlotEnum slotEnum)
        {
            Slot slot = GetSlot(slotEnum);

            if (slot == null)
                return;

            var cardDesc = dummyCardDesc;
            CreateCharacterInternal(slot, cardDesc);
        }

        private void CreateCharacterInternal(Slot slot, CardDesc cardDesc, CharacterAppear appear = null)
        {
            // True only when the card's controller equals MyPlayerNo; neutral cards give false.
            bool createdMyCharacter = duelScene.MyPlayerNo == cardDesc.Controller;

            var character = UnityEngine.Object.Instantiate(characterPrefab, characterLayer);
            character.Initialize(cardDesc, createdMyCharacter);
            character.transform.localRotation = Quaternion.identity;
            // Local rotation is reset and the world position is copied from the slot, so the
            // character lines up with its slot whatever the layer's transform.
            character.transform.position = slot.transform.position;

            Slot.Link(slot, character);
            slot.DetermineBackState(cardDesc.Controller, createdMyCharacter);

            var cardData = CardDataRepository.GetCardData(cardDesc.Name);
            // Rarity comes from card data looked up by name, so the name must exist in
            // CardDataRepository.
            slot.SetRarityState(cardData.rarity);

            character.gameObject.SetActive(true);

            if (appear == null)
                character.AppearImmediately();
            else
                character.PlayAppearance(appear);
        }

        private Slot GetSlot(SlotEnum slotEnum)
        {
            // Linear search that returns the first slot with a matching SlotEnum, or null if there
            // is none.
            foreach (var slot in slots)
            {
                if (slot.SlotEnum == slotEnum)
                    return slot;
            }

            return null;
        }

        private void Reset()
        {
            // Each slot is unlinked and its glow cleared before characterLayer's children are
            // cleared.
            foreach (var slot in slots)
            {
                var c = slot.Character;
                Slot.Unlink(slot, c);
                slot.SetGlowState(Slot.GlowState.NoGlow);
            }

            characterLayer.ClearChildren();
        }

        private void BlinkSlot(SlotEnum slotEnum)
        {
            var slot = GetSlot(slotEnum);
            slot.SetGlowState(Slot.GlowState.FocusedTarget);
        }

        private void Action(EvtaRel.Duel.Duel duel, CardDesc cardDesc, SlotEnum targetSlotEnum)
        {
            var presentationInterpreter = new UseGuidePresentationInterpreter(duel);
            // The card is used as duel.MyPlayerNo, the copy's own player number, against the
            // chosen target slot.
            var action = new DuelActionUseActionCard(duel.MyPlayerNo, cardDesc.CardId, targetSlotEnum);
            PveModule.AddDuelAction(action, duel, presentationInterpreter);
        }

        [Handler]
        private void OnHandle(Show msg)
        {
            useGuideCameraObj.SetActive(true);
            useGuideBattlefieldObj.SetActive(true);

            Reset();
            statusSelector.Set("UseGuide_On");

            // The guide works on the object returned by Clone(), not on duelScene.Duel. If the
            // clone is not a Duel, the handler stops after Reset, with the guide objects already
            // shown.
            var duel = duelScene.Duel.Clone() as EvtaRel.Duel.Duel;

            if (duel == null)
                return;

            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                // Existing characters are recreated without their appearance animation.
                CreateCharacter(slot.SlotEnum, duel.FindCardDesc(character.CardId), false);
            });

            // 해당 카드 사용에 마땅한 슬롯을 찾는다
            DuelSceneMainModule.GetValidSlotQuery validSlots;
            validSlots = new DuelSceneMainModule.GetValidSlotQuery()
            {
                CardID = msg.CardDesc.CardId
            };
            // If the query fails or finds no slot, only the copied characters are shown and no
            // action runs.
            if (validSlots.Query() && validSlots.ValidSlots.Count > 0)
            {
                var slots = validSlots.ValidSlots;
                // The target is chosen at random among valid slots, so repeated Show messages for
                // the same card can preview different targets.
                var mainTarget = slots[UnityEngine.Random.Range(0, slots.Count)].SlotEnum;

                // 다른 효과를 반응할 슬롯을 찾은 뒤 빛을 쏜다.
                DuelSceneMainModule.GetEffectRangeQuery effectRange;
                effectRange = new DuelSceneMainModule.GetEffectRangeQuery()
                {
                    CardDesc = msg.CardDesc,
                    MainTarget = mainTarget
                };
                if (effectRange.Query())
                {
                    foreach (var item in effectRange.EffectRange)
                    {
                        BlinkSlot(item.SlotEnum);
                    }
                }
                // Runs after the glow is set, whether or not the effect-range query succeeded.
                Action(duel, msg.CardDesc, mainTarget);
            }
        }

        [Handler]
        private void Handle(Hide msg)
        {
            // Reset runs before the guide camera and battlefield objects are turned off.
            Reset();
            statusSelector.Set("UseGuide_Off");
            useGuideCameraObj.SetActive(false);
            useGuideBattlefieldObj.SetActive(false);
        }
    }
}
