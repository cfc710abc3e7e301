/*
 * Schedules one camera move message for the attacking side at the shot's start offset, then
 * lengthens the shot by the tail duration so whatever is merged next waits for the camera move.
 */
using ZenviRen.Presentation;

namespace ZenviRen
{
    namespace DuelScene
    {
        //-----------------------------------------------
        // 全攻撃カメラ移動カット.
        //-----------------------------------------------
        public class AllOutAttackCameraMoveShot : PresentationShotBase
        {
            //-------------------------------------------
            // カメラ移動カットのコンストラクタ
            //-------------------------------------------
            public AllOutAttackCameraMoveShot(bool isMyLeaders, float tailDuration)
            {
                AllOutAttackCameraMoveMessage moveMessage = new AllOutAttackCameraMoveMessage();
                moveMessage.IsMyLeaders = isMyLeaders;
                this.messages.Add(this.duration, moveMessage);

                this.duration += tailDuration;
            }
        }
    }
}
