/*
 * When its clip starts, it queues duel actions that place the configured card in a slot. Any
 * character already in the slot is removed first, then a recruit action for the given player,
 * slot, card and quick flag is added. Initialize must supply these values before play.
 */
using EvtaRel;
using EvtaRel.Duel.Action;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    internal class RecruitActionBehaviour : PlayableBehaviour
    {
        private PlayerNo playerNo;
        private SlotEnum slotEnum;
        private string cardName;
        private bool isQuickRecruit;

        public void Initialize(PlayerNo playerNo_, SlotEnum slotEnum_, string cardName_, bool isQuickRecruit_)
        {
            this.playerNo = playerNo_;
            this.slotEnum = slotEnum_;
            this.cardName = cardName_;
            this.isQuickRecruit = isQuickRecruit_;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // A null or empty card name is only logged, and nothing is queued.
            if (cardName.IsNullOrEmpty())
            {
                Debug.LogWarning("CardName: 소환할 캐릭터를 지정해주세요.");
                return;
            }

            var moduleDuel = GameSystem.FindModule<DuelModule>();
            if (moduleDuel == null)
                return;

            var battlefield = moduleDuel.Duel.Battlefield;
            var slot = battlefield.GetSlot(this.slotEnum);
            var character = slot.GetCharacter();
            if (character != null)
            {
                // The removal action is always issued for Player1, whatever playerNo is set to.
                var action = new DuelActionRemoveCharacterDebug(PlayerNo.Player1, this.slotEnum);
                moduleDuel.AddDuelAction(action);
            }

            moduleDuel.AddDuelAction(new RecruitCharacterDebug(playerNo, slotEnum, cardName, isQuickRecruit));
        }
    }
}
