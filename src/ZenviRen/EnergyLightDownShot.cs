/*
 * Plays the energy effect for an attack. An energy-up message goes out at the shot's start, then
 * an energy-down message 0.3 seconds later carrying each attacker's slot. The shot lasts 0.836
 * seconds in total.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen
{
    namespace DuelScene
    {
        //-----------------------------------------------
        //  通常攻撃エネルギー光落下カット.
        //-----------------------------------------------
        public class EnergyLightDownShot : PresentationShotBase
        {
            //-------------------------------------------------------
            // 初期化
            //-------------------------------------------------------
            public EnergyLightDownShot(bool isMyLeaders, List<CombatPerSlotLeaderResult> combatPerSlotLeaderResults)
            {
                List<SlotEnum> attackerSlotEnumList = new List<SlotEnum>();
                foreach (CombatPerSlotLeaderResult combatResult in combatPerSlotLeaderResults)
                {
                    // Collects the attacker's slot from every combat result, in list order, for
                    // the down message.
                    attackerSlotEnumList.Add(combatResult.Attacker.SlotEnum);
                }

                AllOutAttackEnergyUpMessage upMessage = new AllOutAttackEnergyUpMessage();
                upMessage.IsMyLeaders = isMyLeaders;
                messages.Add(this.duration, upMessage);

                this.duration += 0.3f;

                AllOutAttackEnergyDownMessage downMessage = new AllOutAttackEnergyDownMessage();
                downMessage.AttackerSlotEnumList = attackerSlotEnumList;
                downMessage.IsMyLeaders = isMyLeaders;
                messages.Add(this.duration, downMessage);

                // The shot ends 0.536 seconds after the down message, at 0.836 in total.
                this.duration += 0.536f;
            }
        }
    }
}
