/*
 * Queues one background-change message with the given name at the shot's start; the shot has no
 * length.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ChangeBackGroundImgShot : PresentationShotBase
    {
        public ChangeBackGroundImgShot(string bgName)
        {
            messages.Add(duration, new ChangeBackGroundImgMessage() { BgName = bgName });
        }
    }
}
