/*
 * Schedules one leader rising-up message at the shot's start, carrying the attacking side and how
 * many characters attack, then lengthens the shot by the tail duration.
 */
using ZenviRen.Presentation;

namespace ZenviRen
{
    namespace DuelScene
    {
        //-----------------------------------------------
        // 全攻撃リーダー移動カット.
        //-----------------------------------------------
        public class AllOutAttackLeaderMoveShot : PresentationShotBase
        {
            //-------------------------------------------
            // リーダー移動カット.
            //-------------------------------------------
            public AllOutAttackLeaderMoveShot(bool isMyLeaders, float tailDuration, int characterCount)
            {
                AllOutAttackLeaderRisingUpMessage risingUpMessage = new AllOutAttackLeaderRisingUpMessage();
                // The caller passes the count of per-slot combat results here.
                risingUpMessage.AttackCharacterCount = characterCount;
                risingUpMessage.IsMyLeaders = isMyLeaders;
                this.messages.Add(duration, risingUpMessage);

                this.duration += tailDuration;
            }
        }
    }
}
