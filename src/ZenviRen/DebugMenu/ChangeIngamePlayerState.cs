/*
 * Shows and edits each player's HP and the damage and resource-consumption flags for the debug
 * menu. On Awake, InitMenu finds the named input fields and toggles.
 * UpdateChangeIngamePlayerStateMenu copies the current values from the duel. OnChangeButtonClicked
 * parses the HP fields and queues five duel actions: HP and ignore-damage for both sides, and
 * ignore-consume-resource for the local player only. It then refreshes the local hand display and
 * closes the menu.
 */
using Melvezo;
using ZenviRen.DuelScene;
using UnityEngine.UI;
using EvtaRel;
using EvtaRel.Duel.Action;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeIngamePlayerState : UnityEngine.MonoBehaviour
    {
        private void Awake()
        {
            InitMenu();
        }

        private void InitMenu()
        {
            // The lookups are by exact child name, so renaming a child in the prefab breaks them.
            inputField_OpponentHp = gameObject.FindChildByName<InputField>("InputField_OpponentHp");
            inputField_MyHp = gameObject.FindChildByName<InputField>("InputField_MyHp");

            toggleIgnoreDamageOpponent = gameObject.FindChildByName<Toggle>("Toggle_IgnoreDamage_Opponent");
            toggleIgnoreDamageMy = gameObject.FindChildByName<Toggle>("Toggle_IgnoreDamage_My");
            toggleIgnoreConsumeResourceMy = gameObject.FindChildByName<Toggle>("Toggle_IgnoreConsumeResource_My");
        }

        public void UpdateChangeIngamePlayerStateMenu()
        {
            var duel = GameSystem.FindModule<DuelSceneMainModule>().Duel;

            

            inputField_OpponentHp.text = duel.OpponentPlayer.HP.ToString();
            inputField_MyHp.text = duel.UserPlayer.HP.ToString();

            
            toggleIgnoreDamageOpponent.isOn = duel.OpponentPlayer.IgnoreDamage;
            toggleIgnoreDamageMy.isOn = duel.UserPlayer.IgnoreDamage;
            toggleIgnoreConsumeResourceMy.isOn = duel.UserPlayer.IgnoreConsumeResource;
        }

        public void OnChangeButtonClicked()
        {
            // int.Parse throws on empty or non-numeric text, which leaves nothing queued and the
            // menu open.
            int myHp = int.Parse( inputField_MyHp.text );
            int opponentHp = int.Parse( inputField_OpponentHp.text );

            var duelSceneModule = GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            var duelModule = GameSystem.FindModule<ZenviRen.DuelModule>();

            // The opponent's number comes from MyPlayerNo through GetOppositePlayerNo, so "my"
            // always means the local player.
            duelModule.AddDuelAction( new SetLeaderHpScript( duelSceneModule.Duel.MyPlayerNo.GetOppositePlayerNo(), opponentHp ));
            duelModule.AddDuelAction( new SetLeaderHpScript( duelSceneModule.Duel.MyPlayerNo, myHp ));

            duelModule.AddDuelAction( new SetLeaderIgnoreDamageScript(duelSceneModule.Duel.MyPlayerNo.GetOppositePlayerNo(), toggleIgnoreDamageOpponent.isOn));
            duelModule.AddDuelAction( new SetLeaderIgnoreDamageScript(duelSceneModule.Duel.MyPlayerNo, toggleIgnoreDamageMy.isOn));

            duelModule.AddDuelAction(new SetLeaderIgnoreConsumeResourceScript(duelSceneModule.Duel.MyPlayerNo, toggleIgnoreConsumeResourceMy.isOn));

            var myPlayerHandMoudle = GameSystem.FindModule<ZenviRen.DuelScene.MyPlayerHandModule>();

            // The hand module refreshes its disable and synergy display right after the actions
            // are queued.
            myPlayerHandMoudle.UpdateDisable();
            myPlayerHandMoudle.UpdateSynergy();
            new DebugMenuMessage().Dispatch("CloseMenu");
        }
    }
}
