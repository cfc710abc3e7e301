/*
 * Debug panel for rewriting the duel's turn owner, phase, turn number, campaign step and both
 * leaders' HP. On Awake, InitMenu fills the player and phase dropdowns from their enums and finds
 * four input fields. UpdateIngameStateMenu loads the current values. OnChangeButtonClicked parses
 * the values back and queues the matching actions. GoNextFloor is exposed as an inspector button;
 * it zeroes the opponent's HP and sets the campaign step from the Step field.
 */
using System;
using Sirenix.OdinInspector;
using EvtaRel;
using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using UnityEngine.UI;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeIngameState : UnityEngine.MonoBehaviour
    {
        private void Awake()
        {
            InitMenu();
        }

        private void InitMenu()
        {
            dropdown_PlayerNo = gameObject.FindChildByName<Dropdown>("Dropdown_PlayerNo");
            // The options follow Enum.GetValues order, which is what the integer casts in
            // UpdateIngameStateMenu rely on.
            foreach (EvtaRel.PlayerNo playerNo in Enum.GetValues(typeof(EvtaRel.PlayerNo)))
            {
                dropdown_PlayerNo.options.Add(new Dropdown.OptionData(playerNo.ToString()));
            }
            dropdown_PlayerNo.value = 0;
            dropdown_PlayerNo.captionText.CheckDefaultFont().text = dropdown_PlayerNo.options[dropdown_PlayerNo.value].text;

            dropdown_Phase = gameObject.FindChildByName<Dropdown>("Dropdown_Phase");
            foreach (Phase phase in Enum.GetValues(typeof(Phase)))
            {
                dropdown_Phase.options.Add(new Dropdown.OptionData(phase.ToString()));
            }
            dropdown_Phase.value = 0;
            dropdown_Phase.captionText.CheckDefaultFont().text = dropdown_Phase.options[dropdown_Phase.value].text;

            inputField_Turn = gameObject.FindChildByName<InputField>("InputField_Turn");
            inputField_Step = gameObject.FindChildByName<InputField>("InputField_Step");
            inputField_OpponentHp = gameObject.FindChildByName<InputField>("InputField_OpponentHp");
            inputField_MyHp = gameObject.FindChildByName<InputField>("InputField_MyHp");
        }

        public void UpdateIngameStateMenu()
        {
            var duel = GameSystem.FindModule<DuelSceneMainModule>().Duel;

            dropdown_PlayerNo.captionText.CheckDefaultFont().text = duel.MyPlayerNo.ToString();
            // The caption is written as well as the value, so the displayed text matches even when
            // the value is unchanged.
            dropdown_PlayerNo.value = (int)duel.MyPlayerNo;

            dropdown_Phase.captionText.CheckDefaultFont().text = duel.Phase.ToString();
            dropdown_Phase.value = (int)duel.Phase;

            inputField_Turn.text = duel.Turn.ToString();
            inputField_Step.text = duel.CampaignStep.ToString();
            inputField_OpponentHp.text = duel.OpponentPlayer.HP.ToString();
            inputField_MyHp.text = duel.UserPlayer.HP.ToString();
        }

        public void OnChangeButtonClicked()
        {
            // Player and phase are parsed back from the labels, so the labels must remain the enum
            // names.
            PlayerNo playerNo = EnumEx.Parse<PlayerNo>( dropdown_PlayerNo.options[dropdown_PlayerNo.value].text );
            Phase phase = EnumEx.Parse<Phase>( dropdown_Phase.options[dropdown_Phase.value].text );

            // Any empty or non-numeric field makes int.Parse throw before anything is queued.
            int turn = int.Parse( inputField_Turn.text );
            int step = int.Parse(inputField_Step.text);
            int opponentHp = int.Parse(inputField_OpponentHp.text);
            int myHp = int.Parse(inputField_MyHp.text);

            var duelSceneModule = GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();

            // Turn side, phase and turn are wrapped as executions under the player picked in the
            // dropdown, and that player is made the turn side.
            duelModule.AddDuelAction(new AddExecutionScript(playerNo, new SetTurnSide(playerNo) ));
            duelModule.AddDuelAction(new AddExecutionScript(playerNo, new SetPhase(playerNo, phase, 0 )));
            duelModule.AddDuelAction(new AddExecutionScript(playerNo, new SetTurn(turn)));
            // A step of 0 leaves the campaign step untouched.
            if (step != 0)
            {
                duelModule.AddDuelAction(new DuelActionSetCampaignStep(playerNo, step));
            }


            // Unlike the actions above, the HP targets follow the duel's MyPlayerNo and not the
            // dropdown's player.
            duelModule.AddDuelAction(new SetLeaderHpScript(duelSceneModule.Duel.MyPlayerNo.GetOppositePlayerNo(), opponentHp, 9999));
            duelModule.AddDuelAction(new SetLeaderHpScript(duelSceneModule.Duel.MyPlayerNo, myHp, 9999));

            new DebugMenuMessage().Dispatch("CloseMenu");
        }

        /// <summary>
        /// The Odin Button attribute exposes this method as a button in the inspector.
        /// </summary>
        [Button("다음층으로 가기 (Step에 X를 입력하면 0층에서 X층으로 이동합니다.)")]
        public void GoNextFloor()
        {
            var step = int.Parse(inputField_Step.text);
            // Steps below 2 only log and return. For example, a Step of 5 sets the opponent's HP
            // to zero and the campaign step to 4.
            if (step < 2)
            {
                UnityEngine.Debug.Log("올라가려면 2층 이상으로 이동해야 합니다.");
                return;
            }

            var DuelSceneModule = GameSystem.FindModule<DuelSceneMainModule>();
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();


            duelModule.AddDuelAction(new SetPlayerHpZeroDebug( DuelSceneModule.OpponentPlayerNo ));
            duelModule.AddDuelAction(new DuelActionSetCampaignStep(DuelSceneModule.MyPlayerNo, step - 1));
        }
    }
}
