/*
 * Fills a dropdown with every AIMode value and, when confirmed, queues a SetAIScript duel action
 * that switches one player's AI to the selected mode, then dispatches a CloseMenu message. The
 * dropdown is filled on Awake. An outside caller then runs UpdateAIModeMenu to choose the player
 * and show that player's current mode. OnChangeButtonClicked reads targetPlayerNo, so
 * UpdateAIModeMenu has to run first.
 */
using System;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    [RequireComponent(typeof(Dropdown))]
    public partial class ChangeAIMode : MonoBehaviour
    {
        private void Awake()
        {
            InitDropDownMenu();
        }

        private void InitDropDownMenu()
        {
            dropdownMenu = gameObject.GetComponentInChildren<Dropdown>();

            // Enum.GetValues returns the values in ascending order, so an option's index equals
            // (int)mode only when AIMode values run 0, 1, 2 and so on; UpdateAIModeMenu depends on
            // this when it sets the value.
            foreach (AIMode mode in Enum.GetValues(typeof(AIMode)))
            {
                dropdownMenu.options.Add(new Dropdown.OptionData(mode.ToString()));
            }
            dropdownMenu.value = 0;
            // The caption is written explicitly, through the Text that CheckDefaultFont returns,
            // so the first mode label is shown before any selection is made.
            Localization.FontManager.CheckDefaultFont(dropdownMenu.captionText).text = dropdownMenu.options[dropdownMenu.value].text;
        }

        public void UpdateAIModeMenu(EvtaRel.PlayerNo playerNo, AIMode currentAIMode)
        {
            targetPlayerNo = playerNo;
            Localization.FontManager.CheckDefaultFont(dropdownMenu.captionText).text = currentAIMode.ToString();
            // The value is set from the enum's integer, so the selected index lines up with the
            // mode only under the ordering noted above.
            dropdownMenu.value = (int)currentAIMode;
        }

        public void OnChangeButtonClicked()
        {
            // The mode is recovered by parsing the option label back, so the label has to stay
            // exactly mode.ToString().
            AIMode mode = EnumEx.Parse<AIMode>(dropdownMenu.options[dropdownMenu.value].text);

            var duelSceneModule = GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();

            duelModule.AddDuelAction(new EvtaRel.Duel.Action.SetAIScript(duelSceneModule.MyPlayerNo, targetPlayerNo, mode));
            new DebugMenuMessage().Dispatch("CloseMenu");
        }
    }
}
