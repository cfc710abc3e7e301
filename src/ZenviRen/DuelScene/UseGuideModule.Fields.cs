/*
 * Holds the use guide's scene objects, its board slots and a character prefab, and the interpreter
 * that mirrors a duel's battlefield onto those slots. When the interpreter is handed executions,
 * it looks up the registered UseGuideModule. Then, slot by slot, it removes, replaces or updates
 * the shown character to match the duel given at construction.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class UseGuideModule
    {
        [SceneObject("UseGuideRoot/UseGuideCamera")]
        private GameObject useGuideCameraObj;

        [SceneObject("UseGuideRoot")]
        private GameObject useGuideBattlefieldObj;

        private List<Slot> slots = new List<Slot>();
        private Character characterPrefab;

        /// <summary>
        /// Shows on the guide's board what the previewed action did to the copy of the duel: after
        /// each step the board takes the copy's characters again, with their stats.
        /// </summary>
        private class UseGuidePresentationInterpreter : IPresentationInterpreter
        {
            readonly EvtaRel.Duel.Duel duel;

            public UseGuidePresentationInterpreter(EvtaRel.Duel.Duel duel)
            {
                this.duel = duel;
            }

            /// <summary>
            /// The executions list is not read: the board is rebuilt from the duel's current state
            /// on each call.
            /// </summary>
            public void AddPresentation(List<IExecution> executions)
            {
                var module = GameSystem.FindModule<UseGuideModule>();
                // With no UseGuideModule registered there is no board to update.
                if (module == null)
                    return;

                foreach (var slot in module.slots)
                {
                    var logicSlot = duel.Battlefield.GetSlot(slot.SlotEnum);
                    // A slot the duel lacks counts as empty.
                    var logicCharacter = logicSlot != null ? logicSlot.GetCharacter() : null;

                    if (logicCharacter == null)
                    {
                        if (slot.Character != null)
                        {
                            var gone = slot.Character;
                            Slot.Unlink(slot, gone);
                            gone.PlayDisappearance(false);
                        }
                        continue;
                    }

                    // Example: the shown card has CardId 12 and the duel's character has 15, so
                    // the shown one disappears and a character for card 15 is created.
                    if (slot.Character == null || slot.Character.Card.CardId != logicCharacter.CardId)
                    {
                        if (slot.Character != null)
                        {
                            var replaced = slot.Character;
                            Slot.Unlink(slot, replaced);
                            replaced.PlayDisappearance(false);
                        }
                        module.CreateCharacter(slot.SlotEnum, duel.FindCardDesc(logicCharacter.CardId), false);
                    }

                    // Stats are copied on every call, even when the shown character was kept.
                    if (slot.Character != null)
                    {
                        slot.Character.SetHP(logicCharacter.GetHp());
                        slot.Character.SetATK(logicCharacter.GetAttack());
                    }
                }
            }
        }
    }
}
