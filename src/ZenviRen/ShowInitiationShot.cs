/*
 * Schedules one sentence message for the attacking side's formation at the shot's start offset,
 * then keeps the shot going for the hold duration.
 */
using UnityEngine;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen
{
    namespace DuelScene
    {
        //---------------------------------------------------
        // オノマトペ表示カット.
        //---------------------------------------------------
        public class ShowInitiationShot : PresentationShotBase
        {

            //---------------------------------------------------
            // オノマトペ表示カットコンストラクタ.
            //---------------------------------------------------
            public ShowInitiationShot(bool isMyLeaders, float holdDuration, AllOutAttackFormationID formationID)
            {
                AllOutAttackShowFinishSentenceMessage showInitiationMessage = new AllOutAttackShowFinishSentenceMessage();
                // Only the numeric ID of the formation is passed on in the message.
                showInitiationMessage.FormationID = formationID.ID;
                showInitiationMessage.IsMyLeaders = isMyLeaders;
                messages.Add(duration, showInitiationMessage);

                duration += holdDuration;
            }
        }
    }
}
