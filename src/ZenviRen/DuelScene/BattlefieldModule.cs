/*
 * Keeps the duel board in step with presentation messages. Initialize must run first. It records
 * both player numbers, reads slot-machine mode from the DuelModule's duel type, collects the Slot
 * components into slots, and initialises each slot with its position in that list as its index.
 * Lookups scan slots in order and return the first match. Handlers find slots by SlotEnum or card
 * id and rebind characters with Slot.Link and Slot.Unlink. After each rebind they recompute the
 * slot's back state from the occupant's controller. Movement tweens are handed to
 * Presentation.Holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EvtaRel;
using EvtaRel.Duel;
using IxmeZa;
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The board of the duel scene: the slots, the characters standing on them, both leaders,
    /// libraries and used zones. It lays them out for the duel and moves the characters as the
    /// presentation tells (recruit, remove, move, swap, stats), so the board always shows what the
    /// duel holds.
    /// </summary>
    public class BattlefieldModule : Module
    {
        #region Messages

        /// <summary>
        /// The radar sweeping one slot at the start of a turn; the slot shows the resource it
        /// holds.
        /// </summary>
        public class SweepMessage : PresentationMessageBase
        {
            /// <summary>
            /// Compared with MyPlayerNo in the handler, which decides whether ShowRadar draws the
            /// local player's sweep.
            /// </summary>
            public PlayerNo PlayerNo;
            public SlotEnum SlotEnum;
            public int ResourceCount;
        }

        /// <summary>
        /// Shows the resource found on a slot once the radar has passed it.
        /// </summary>
        public class SetResourceMessage : PresentationMessageBase
        {
            /// <summary>
            /// Carries the Slot object itself, so the handler needs no lookup. A null slot or a
            /// resource of zero or less is ignored.
            /// </summary>
            public Slot Slot;
            public int Resource;
        }

        /// <summary>
        /// Shows the characters again after a cutscene hid them.
        /// </summary>
        public class ShowCharactersMessage : PresentationMessageBase
        {
        }

        /// <summary>
        /// Hides every character but those of the given cards, for a cutscene.
        /// </summary>
        public class HideCharactersExceptMessage : PresentationMessageBase
        {
            /// <summary>
            /// An empty list hides every character on the board.
            /// </summary>
            public List<int> CardIds = new List<int>();
        }

        #endregion

        /// <summary>
        /// Loaded through BundleResources on every recruit; each recruited character is a new
        /// instance of this prefab.
        /// </summary>
        const string CharacterPrefabPath = "Prefabs/UI/Character";

        /// <summary>
        /// The SceneObject attributes name the scene path each of these fields is bound from.
        /// </summary>
        [SceneObject("Root/Battlefield")]
        private Battlefield battlefield = null;

        [SceneObject("Root/Battlefield/SlotLayer")]
        private Transform slotLayer = null;

        [SceneObject("Root/Battlefield/CharacterLayer")]
        private Transform characterLayer = null;

        [SceneObject("Root/Battlefield/SlotLayer/MyLeaderTargets/MyLeader")]
        private Leader myLeader = null;

        [SceneObject("Root/Battlefield/SlotLayer/OpponentLeaderTargets/OpponentLeader")]
        private Leader opponentLeader = null;

        [SceneObject("Root/Battlefield/SlotLayer/MyCardstack/Library")]
        private Library myLibrary = null;

        [SceneObject("Root/Battlefield/SlotLayer/OpponentCardstack/Library")]
        private Library opponentLibrary = null;

        [SceneObject("Root/Battlefield/SlotLayer/MyCardstack/UsedZone")]
        private UsedZone myUsedZone = null;

        [SceneObject("Root/Battlefield/SlotLayer/OpponentCardstack/UsedZone")]
        private UsedZone opponentUsedZone = null;

        /// <summary>
        /// Filled only by CollectSlots. The list order fixes each slot's Index in Initialize, and
        /// every lookup below scans it front to back.
        /// </summary>
        private readonly List<Slot> slots = new List<Slot>();

        /// <summary>
        /// Set in Initialize. Before that, leader lookups and side checks compare against the
        /// enum's default value.
        /// </summary>
        public PlayerNo MyPlayerNo { get; private set; }
        public PlayerNo OpponentPlayerNo { get; private set; }

        public Leader MyLeader { get { return myLeader; } }
        public Leader OpponentLeader { get { return opponentLeader; } }
        public Library MyLibrary { get { return myLibrary; } }
        public Library OpponentLibrary { get { return opponentLibrary; } }

        /// <summary>
        /// The spike is broken while the SpikeBreakdown effect is shown.
        /// </summary>
        public bool IsSpikeBroken { get; private set; }

        #region Set up

        /// <summary>
        /// Lays out the board for the duel's type and seats both leaders. The slots are the
        /// SlotLayer's Slot children in board order (Slot1 first, from the local player's far
        /// side).
        /// </summary>
        public void Initialize(PlayerNo myPlayerNo, PlayerNo opponentPlayerNo, Card myLeaderCard, Card opponentLeaderCard)
        {
            MyPlayerNo = myPlayerNo;
            OpponentPlayerNo = opponentPlayerNo;

            // Without a DuelModule or without a running duel, the board is laid out in standard
            // mode.
            var duelModule = GameSystem.FindModule<DuelModule>();
            bool isSlotMode = duelModule != null && duelModule.Duel != null && DuelTypeExtMethod.IsSlotMachineMode(duelModule.Duel.DuelType);

            // Slots are collected before anything is initialised, so the loop below can number
            // them. For example, the third slot found gets index 2, and GetSlotBySlotIndex(2) and
            // ForEachCharacter report that number.
            CollectSlots();
            battlefield.Initialize(myPlayerNo, isSlotMode);
            for (int index = 0; index < slots.Count; index++)
            {
                slots[index].Initialize(index, myPlayerNo, isSlotMode);
            }

            myLeader.Initialize(myPlayerNo, myLeaderCard);
            opponentLeader.Initialize(opponentPlayerNo, opponentLeaderCard);

            myLibrary.Initialize(myPlayerNo);
            opponentLibrary.Initialize(opponentPlayerNo);
            myUsedZone.Initialize(myPlayerNo);
            opponentUsedZone.Initialize(opponentPlayerNo);
        }

        /// <summary>
        /// The slots already under the layer, then the missing ones of the board by their names
        /// ("Slot1" ... "Slot12").
        /// </summary>
        void CollectSlots()
        {
            // Clearing first keeps a second Initialize from appending duplicate slots.
            slots.Clear();
            slots.AddRange(slotLayer.FindChilds<Slot>());
            // The search by name starts at the number of slots already found. With 4 found, it
            // looks for the SlotEnum names with values 4 up to Battlefield.Size - 1. If the layer
            // already holds Size slots, the loop does not run.
            for (int index = slots.Count; index < EvtaRel.Duel.Battlefield.Size; index++)
            {
                var slotTransform = slotLayer.Find(((SlotEnum)index).ToString());
                // The first missing name ends the search; later names are not looked for.
                if (slotTransform == null)
                    break;
                // GetOrAddComponent gives a named child a Slot component if it does not have one
                // yet.
                slots.Add(slotTransform.GetOrAddComponent<Slot>());
            }
        }

        public void SetupCampaign(int stageNumber)
        {
            // The stage's scenario brings the board in; until then only the slots wait, hidden.
            HideSlots();
            HideLibraryAndUsedZone(true);
        }

        public void RecoverCampaign(int stageNumber)
        {
            // enableEffect is false here, so the slots become visible without recomputing their
            // back states.
            ShowSlots(enableEffect: false);
            ShowLibraryAndUsedZone();
        }

        #endregion

        #region Show and hide

        public void Hide()
        {
            HideSlots();
            HideLibraryAndUsedZone(true);
            myLeader.SetActive(false);
            opponentLeader.SetActive(false);
        }

        public void ShowSlots(bool enableEffect)
        {
            // Hiding only turns off each slot, but this also activates the layer, because a slot
            // under an inactive parent cannot show.
            slotLayer.SetActive(true);
            foreach (var slot in slots)
            {
                slot.SetVisible(true);
                // The back state comes from the occupant. An empty slot is Neutral. An occupied
                // slot takes its controller, with the mine flag set only when that controller is
                // MyPlayerNo.
                if (enableEffect)
                    slot.DetermineBackState(slot.Character != null ? slot.Character.Card.Controller : PlayerNo.Neutral,
                        slot.Character != null && slot.Character.Card.Controller == MyPlayerNo);
            }
        }

        public void HideSlots()
        {
            foreach (var slot in slots)
                slot.SetVisible(false);
        }

        public void ShowLibraryAndUsedZone()
        {
            SetLibraryAndUsedZoneAlpha(1f);
        }

        /// <summary>
        /// Only their look goes: the zones stay active, so a card sent to a hidden zone (a whole
        /// campaign duel keeps them hidden) is still made there and settles.
        /// </summary>
        public void HideLibraryAndUsedZone(bool direct)
        {
            SetLibraryAndUsedZoneAlpha(0f);
        }

        void SetLibraryAndUsedZoneAlpha(float alpha)
        {
            // A CanvasGroup is added to a zone the first time it is needed. Alpha 0 hides the zone
            // and its children together while they stay active.
            foreach (Component zone in new Component[] { myLibrary, opponentLibrary, myUsedZone, opponentUsedZone })
                zone.GetOrAddComponent<CanvasGroup>().alpha = alpha;
        }

        /// <summary>
        /// The side's leader leaves the board.
        /// </summary>
        public void HideLeader(bool isOpponent)
        {
            (isOpponent ? opponentLeader : myLeader).PlayDisappearance();
        }

        /// <summary>
        /// Seats another leader on the side, with its description, and brings it in.
        /// </summary>
        public void ChangeBattlefieldLeader(bool isOpponent, string leaderName, string leaderDesc)
        {
            // A new card is created from leaderName and replaces the side's leader card before the
            // leader is activated and its appearance plays.
            var leader = isOpponent ? opponentLeader : myLeader;
            leader.Initialize(isOpponent ? OpponentPlayerNo : MyPlayerNo, CardDataRepository.CreateCard(leaderName), leaderDesc);
            leader.SetActive(true);
            leader.PlayAppearance();
        }

        public void ShowLeader(bool isMine, bool isDirect)
        {
            // Takes isMine, true for the local player's leader, while HideLeader and
            // ChangeBattlefieldLeader take isOpponent.
            var leader = isMine ? myLeader : opponentLeader;
            leader.SetActive(true);
            // The direct path calls DirectAppearance instead of playing the appearance animation.
            if (isDirect)
                leader.DirectAppearance();
            else
                leader.PlayAppearance();
        }

        #endregion

        #region Lookups

        public Slot GetSlot(SlotEnum slotEnum)
        {
            // Null when no collected slot has that SlotEnum.
            return slots.Find(slot => slot.SlotEnum == slotEnum);
        }

        /// <summary>
        /// The slot whose character, or notice, is that card; null when none is.
        /// </summary>
        public Slot GetSlot(int cardId)
        {
            // Within one slot either a character or a notice can match. Across slots, the first
            // slot in list order that matches either way wins.
            return slots.Find(slot => (slot.Character != null && slot.Character.Card.CardId == cardId)
                                      || (slot.Notice != null && slot.Notice.Card != null && slot.Notice.Card.CardId == cardId));
        }

        public Slot GetSlotBySlotIndex(int index)
        {
            return slots.Find(slot => slot.Index == index);
        }

        /// <summary>
        /// The slot the given number of columns and rows away, in the local player's frame; null
        /// off the board.
        /// </summary>
        public Slot GetRelativeSlot(Slot slot, int column, int row)
        {
            // For example, from a slot at column 1, row 2, the offsets column +1 and row -1 find
            // the slot at column 2, row 1. Offsets of 0 and 0 return the slot itself.
            return slots.Find(other => other.Column == slot.Column + column && other.Row == slot.Row + row);
        }

        /// <summary>
        /// The slots around a slot, diagonals included.
        /// </summary>
        public List<Slot> GetNearSlots(Slot slot)
        {
            // At most eight slots. A slot on an edge or corner gets fewer, and the slot itself is
            // excluded.
            return slots.Where(other => other != slot
                                        && Math.Abs(other.Column - slot.Column) <= 1
                                        && Math.Abs(other.Row - slot.Row) <= 1).ToList();
        }

        public Leader GetLeader(PlayerNo playerNo)
        {
            // Any other value, Neutral included, maps to the opponent's leader.
            return playerNo == MyPlayerNo ? myLeader : opponentLeader;
        }

        public Leader GetRelativeOpponentLeader(PlayerNo playerNo)
        {
            // The reverse mapping: the local player gets the opponent's leader, and any other
            // value gets the local player's leader.
            return playerNo == MyPlayerNo ? opponentLeader : myLeader;
        }

        /// <summary>
        /// The character of that card name on the side's board; null when there is none.
        /// </summary>
        public Character FindCharacter(string characterName, bool isOpponent)
        {
            var playerNo = isOpponent ? OpponentPlayerNo : MyPlayerNo;
            // Matching on the controller means a character that changed sides is found on its
            // current controller's side, not its owner's.
            var slot = slots.Find(x => x.Character != null && x.Character.Card.Name == characterName && x.Character.Card.Controller == playerNo);
            return slot == null ? null : slot.Character;
        }

        public void ForEachSlot(Action<Slot> action)
        {
            foreach (var slot in slots)
                action(slot);
        }

        /// <summary>
        /// Each character on the board with the index of its slot.
        /// </summary>
        public void ForEachCharacter(Action<int, Character> action)
        {
            // Empty slots are skipped, so the action only ever receives a non-null character.
            foreach (var slot in slots)
            {
                if (slot.Character != null)
                    action(slot.Index, slot.Character);
            }
        }

        #endregion

        #region Handlers

        [Handler]
        void OnHandle(SweepMessage msg)
        {
            // A SlotEnum with no collected slot is ignored.
            var slot = GetSlot(msg.SlotEnum);
            if (slot != null)
                slot.ShowRadar(msg.PlayerNo == MyPlayerNo, msg.ResourceCount);
        }

        [Handler]
        void OnHandle(SetResourceMessage msg)
        {
            if (msg.Slot != null && msg.Resource > 0)
                msg.Slot.SetResources(msg.Resource, false);
        }

        [Handler]
        void OnHandle(ShowSpikeBreakdownMessage msg)
        {
            // Only this flag changes; readers see it through IsSpikeBroken.
            IsSpikeBroken = true;
        }

        [Handler]
        void OnHandle(HideSpikeBreakdownMessage msg)
        {
            IsSpikeBroken = false;
        }

        [Handler]
        void OnHandle(ShowCharactersMessage msg)
        {
            ForEachCharacter((index, character) => character.SetActive(true));
        }

        [Handler]
        void OnHandle(HideCharactersExceptMessage msg)
        {
            // A character stays active only if its card id is in the list. Every other character,
            // on either side, is deactivated.
            ForEachCharacter((index, character) => character.SetActive(msg.CardIds.Contains(character.Card.CardId)));
        }

        [Handler]
        void OnHandle(RecruitCharacterMessage msg)
        {
            var slot = GetSlot(msg.SlotEnum);
            // A recruit onto a slot that was not collected is dropped before anything is
            // instantiated.
            if (slot == null)
                return;

            var card = msg.CardToRecruit;
            bool isMine = card.Controller == MyPlayerNo;

            var prefab = BundleResources.Load<Character>(CharacterPrefabPath);
            var character = UnityEngine.Object.Instantiate(prefab, characterLayer);
            character.Initialize(card, isMine, false, false);
            // Rotation is reset and the character is placed at the slot's world position before
            // linking, so it appears on its slot.
            character.transform.localRotation = Quaternion.identity;
            character.transform.position = slot.transform.position;

            // Linking comes before the back state and stats are set, so GetSlot(cardId) can
            // already find the character when the appearance starts.
            Slot.Link(slot, character);
            slot.DetermineBackState(card.Controller, isMine);

            var cardData = CardDataRepository.GetCardData(card);
            // Without card data, the slot's rarity state and the character's attack are left
            // unset; HP is still applied.
            if (cardData != null)
            {
                slot.SetRarityState(cardData.rarity);
                character.SetATK(cardData.atk);
            }
            // The message's Hp sets both the maximum and the current value, so a recruited
            // character starts at full health.
            character.SetHPMax(msg.Hp);
            character.SetHP(msg.Hp);

            character.gameObject.SetActive(true);
            // With no presentation data the character appears at once. Otherwise the appearance
            // animation plays, and the sound plays only when PlaySound is set.
            if (msg.PresentationData == null)
                character.AppearImmediately();
            else
                character.PlayAppearance(msg.PresentationData, msg.PlaySound);
        }

        [Handler]
        void OnHandle(RemoveCharacterMessage msg)
        {
            // The card id lookup runs first and the SlotEnum is only a fallback, so a character
            // found by its card is removed even if SlotEnum names another slot.
            var slot = GetSlot(msg.CardID) ?? GetSlot(msg.SlotEnum);
            if (slot == null || slot.Character == null)
                return;

            var character = slot.Character;
            Slot.Unlink(slot, character);
            // The character is unlinked and the slot reset to Neutral before the disappearance
            // plays. Lookups therefore stop finding the character while it is still fading out.
            slot.DetermineBackState(PlayerNo.Neutral);
            character.PlayDisappearance(msg.PlayPresentation);
        }

        [Handler]
        void OnHandle(MoveCharacterMessage msg)
        {
            var from = GetSlot(msg.StartSlotEnum);
            var to = GetSlot(msg.TargetSlotEnum);
            // Nothing moves unless both slots exist and the start slot holds a character.
            if (from == null || to == null || from.Character == null)
                return;

            var character = from.Character;
            // Links change at once, before the tween. While the character slides, it is already
            // found at the target slot and the start slot reads as empty.
            Slot.Unlink(from, character);
            from.DetermineBackState(PlayerNo.Neutral);

            Slot.Link(to, character);
            to.DetermineBackState(character.Card.Controller, character.Card.Controller == MyPlayerNo);

            // The same CharacterSwapDuration times both moves and swaps.
            float duration = PresentationDataRepository.Data.Character.CharacterSwapDuration;
            var tween = character.transform.DOMove(to.transform.position, duration);
            // When the tween ends, OnMoveCompleteMessage is dispatched with the message's CardID.
            tween.OnComplete(() => new OnMoveCompleteMessage { CardID = msg.CardID }.Dispatch());
            Presentation.Holder.Add(tween);
        }

        [Handler]
        void OnHandle(SwapCharacterMessage msg)
        {
            var start = GetSlot(msg.StartSlotEnum);
            var end = GetSlot(msg.EndSlotEnum);
            if (start == null || end == null)
                return;

            // Either slot may be empty. Both are unlinked before either is relinked, so no slot is
            // linked to two characters partway through the swap.
            var first = start.Character;
            var second = end.Character;
            Slot.Unlink(start, first);
            Slot.Unlink(end, second);
            Slot.Link(end, first);
            Slot.Link(start, second);

            // For example, if start held A and end was empty, end now holds A and tweens it
            // across, while start has no character and is reset to Neutral.
            float duration = PresentationDataRepository.Data.Character.CharacterSwapDuration;
            foreach (var slot in new[] { start, end })
            {
                var character = slot.Character;
                if (character == null)
                {
                    slot.DetermineBackState(PlayerNo.Neutral);
                    continue;
                }

                slot.DetermineBackState(character.Card.Controller, character.Card.Controller == MyPlayerNo);
                Presentation.Holder.Add(character.transform.DOMove(slot.transform.position, duration));
            }
        }

        [Handler]
        void OnHandle(SetCharacterHpMessage msg)
        {
            // Looks the character up by card id through GetSlot(cardId); ids with no slot are
            // ignored.
            var character = FindCharacter(msg.CardID);
            if (character != null)
                character.SetHP(msg.Hp);
        }

        [Handler]
        void OnHandle(SetCharacterHpMaxMessage msg)
        {
            var character = FindCharacter(msg.CardID);
            if (character != null)
                character.SetHPMax(msg.Hp);
        }

        [Handler]
        void OnHandle(SetCharacterAttackMessage msg)
        {
            var character = FindCharacter(msg.CardID);
            if (character != null)
                character.SetATK(msg.Attack);
        }

        [Handler]
        void OnHandle(SetCharacterGradientMessage msg)
        {
            var character = FindCharacter(msg.CardID);
            if (character == null)
                return;

            // IsTurnOn picks whether the given shade is added or removed. Other shades on the
            // character are left as they are.
            if (msg.IsTurnOn)
                character.Gradient.TurnOn(msg.GradientType);
            else
                character.Gradient.TurnOff(msg.GradientType);
        }

        [Handler]
        void OnHandle(HitCharacterMessage msg)
        {
            var slot = GetSlot(msg.SlotEnum);
            // A hit is ignored without presentation data, even if the slot holds a character.
            if (slot == null || slot.Character == null || msg.PresentationData == null)
                return;

            slot.Character.PlayDamaged(msg.PresentationData, msg.Damage);
        }

        [Handler]
        void OnHandle(SetCharacterControllerMessage msg)
        {
            var slot = GetSlot(msg.CardID);
            if (slot == null || slot.Character == null)
                return;

            // The card description, back state and Enemy shade are updated together. The shade is
            // removed when the new controller is the local player and added for any other
            // controller.
            bool isMine = msg.NewController == MyPlayerNo;
            slot.Character.SetCardDesc(msg.Card);
            slot.DetermineBackState(msg.NewController, isMine);
            if (isMine)
                slot.Character.Gradient.TurnOff(Character.GradientType.Enemy);
            else
                slot.Character.Gradient.TurnOn(Character.GradientType.Enemy);
        }

        /// <summary>
        /// Shared by the stat and gradient handlers. It returns the character of the slot
        /// GetSlot(cardId) finds, or null.
        /// </summary>
        Character FindCharacter(int cardId)
        {
            var slot = GetSlot(cardId);
            return slot != null ? slot.Character : null;
        }

        #endregion
    }
}
