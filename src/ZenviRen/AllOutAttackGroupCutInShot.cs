/*
 * Schedules a single group cut-in message carrying the attacker data and the attacking side at the
 * shot's start offset.
 */
using ZenviRen.Presentation;

using UnityEngine;

namespace ZenviRen
{
    namespace DuelScene
    {
        //-----------------------------------------------
        // 全攻撃グループパネルカット
        //-----------------------------------------------
        public class AllOutAttackGroupCutInShot : PresentationShotBase
        {
            //-------------------------------------------
            // グループパネルカットコンストラクタ.
            //-------------------------------------------
            public AllOutAttackGroupCutInShot(bool isMyLeaders, AllOutAttackAttackerData attackerData, float cutInDuration)
            {
                AllOutAttackGroupCutInMessage message = new AllOutAttackGroupCutInMessage();
                message.AttackerData = attackerData;
                message.IsMyLeaders = isMyLeaders;
                messages.Add(this.duration, message);

                // The shot lasts exactly cutInDuration, which the caller looks up from the
                // attacker count and side.
                this.duration += cutInDuration;
            }
        }
    }
}
