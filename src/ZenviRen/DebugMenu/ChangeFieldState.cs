/*
 * Lets a debug user edit the crystal count and the lock state of each battlefield slot and queue
 * those changes as duel actions. On Awake, InitMenu gathers a Dropdown_N and a Toggle_N child for
 * every slot into parallel lists. Matching origin lists hold the values last read from the
 * battlefield. UpdateFieldStateMenu reloads everything from the live duel. The change listeners
 * turn any entry that differs from its origin blue. Each button queues actions only for entries
 * that differ from the origin, then closes the menu. Later loops index these lists by slot number
 * up to Battlefield.Size, so every slot has to have both children.
 */
using Melvezo;
using ZenviRen.DuelScene;
using UnityEngine.UI;
using UnityEngine;
using EvtaRel;
using EvtaRel.Duel.Action;
using System.Collections.Generic;
using ZenviRen.Localization;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeFieldState : MonoBehaviour
    {
        private void Awake()
        {
            InitMenu();
        }

        private void InitMenu()
        {
            dropdowns = new List<Dropdown>();
            originCounts = new List<int>();
            toggles = new List<Toggle>();
            originLockStates = new List<bool>();

            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; i++)
            {
                // Child names are 1-based: slot 0 uses "Dropdown_1" and "Toggle_1".
                Dropdown dropdown = gameObject.FindChildByName<Dropdown>("Dropdown_" + (i + 1));
                if (dropdown != null)
                {
                    dropdown.onValueChanged.AddListener(UpdateState);
                    // Four options, 0 through 3, so each option's index equals the crystal count
                    // it stands for.
                    for( int k = 0; k <= 3; k++ )
                    {
                        dropdown.options.Add( new Dropdown.OptionData( k.ToString() ) );
                    }

                    dropdowns.Add(dropdown);
                    // This is a placeholder origin; UpdateFieldStateMenu overwrites it at the end
                    // of InitMenu.
                    originCounts.Add(0);
                }

                Toggle toggle = gameObject.FindChildByName<Toggle>("Toggle_" + (i + 1));
                if (toggle != null)
                {
                    toggle.onValueChanged.AddListener(UpdateLockState);
                    toggles.Add(toggle);
                    originLockStates.Add(false);
                }
            }

            UpdateFieldStateMenu();
        }

        /// <summary>
        /// The changed index is ignored; every dropdown is recolored by comparing it with its
        /// recorded origin. A value of -1, the blanked state, counts as 0.
        /// </summary>
        private void UpdateState(int item)
        {
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; i++)
            {
                int newCount = (dropdowns[i].value == -1) ? ( 0 ) : dropdowns[i].value;
                if (originCounts[i] == newCount)
                {
                    dropdowns[i].captionText.color = Color.black;
                }
                else
                {
                    dropdowns[i].captionText.color = Color.blue;
                }
            }
        }

        public void UpdateFieldStateMenu()
        {
            var duel = GameSystem.FindModule<DuelSceneMainModule>().Duel;
            var battlefield = duel.Battlefield;
            // Only slots that hold crystals appear in this dictionary; any slot missing from it
            // counts as 0.
            Melvezo.EnumDictionary<EvtaRel.SlotEnum, int > slotCrystals = battlefield.FindCosmicCubeSlot();

            for (int i=0; i< EvtaRel.Duel.Battlefield.Size; i++)
            {
                int count = 0;
                if (slotCrystals.ContainsKey((EvtaRel.SlotEnum)i))
                {
                    count = ((int)slotCrystals[(EvtaRel.SlotEnum)i]);
                }

                var slot = battlefield.GetSlot( (EvtaRel.SlotEnum)i );

                dropdowns[i].captionText.color = Color.black;
                // Counts can be edited only on an empty, unlocked slot. Any other slot is shown
                // blank with value -1, but its origin still records the real count.
                if (slot.GetCharacter() == null && slot.IsLocked() == false)
                {
                    dropdowns[i].interactable = true;
                    dropdowns[i].value = count;
                    dropdowns[i].captionText.CheckDefaultFont().text = count.ToString();
                }
                else
                {
                    dropdowns[i].interactable = false;
                    dropdowns[i].value = -1;
                    dropdowns[i].captionText.CheckDefaultFont().text = string.Empty;
                }
                originCounts[i] = count;


                // The lock toggle is disabled while the slot holds a character or a resource, yet
                // isOn still shows the current lock.
                if( slot.GetCharacter() != null || slot.HasResource() )
                {
                    toggles[i].interactable = false;
                }
                else
                {
                    toggles[i].interactable = true;
                }
                // Setting isOn can fire UpdateLockState against the old origin, which may turn the
                // label blue; the white reset below undoes that.
                toggles[i].isOn = slot.IsLocked();
                originLockStates[i] = slot.IsLocked();

                var toggleText = toggles[i].GetComponentInChildren<Text>();
                toggleText.color = Color.white;
            }
        }

        public void OnChangeButtonClicked()
        {
            var DuelSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var duel = DuelSceneModule.Duel;
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();


            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; i++)
            {
                // Blanked, non-interactable dropdowns are skipped, so their -1 value never becomes
                // a count.
                if( dropdowns[i].interactable && originCounts[i] != dropdowns[i].value )
                {
                    int count = dropdowns[i].value;
                    duelModule.AddDuelAction( new ChangeCosmicCubeScript( duel.MyPlayerNo, (EvtaRel.SlotEnum)i, count ) );
                }
            }


            new DebugMenuMessage().Dispatch("CloseMenu");
        }

        /// <summary>
        /// The bool argument is ignored; all toggles are recolored against originLockStates.
        /// </summary>
        void UpdateLockState(bool nouse)
        {
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; i++)
            {
                if (originLockStates[i] == toggles[i].isOn)
                {
                    var toggleText = toggles[i].GetComponentInChildren<Text>();
                    toggleText.color = Color.white;
                }
                else
                {
                    var toggleText = toggles[i].GetComponentInChildren<Text>();
                    toggleText.color = Color.blue;
                }
            }
        }

        public void OnChangeLockStateButtonClicked()
        {
            var DuelSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var duel = DuelSceneModule.Duel;
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();


            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; i++)
            {
                // A lock change is queued for each slot whose toggle differs from the recorded
                // lock state.
                if ( originLockStates[i] != toggles[i].isOn )
                {
                    bool state = toggles[i].isOn;
                    duelModule.AddDuelAction(new ChangeSlotLockScript(duel.MyPlayerNo, (EvtaRel.SlotEnum)i, state));
                }
            }


            new DebugMenuMessage().Dispatch("CloseMenu");
        }
    }
}
