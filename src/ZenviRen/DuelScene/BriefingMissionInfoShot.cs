/*
 * Queues one briefing message at the shot's start, carrying the text, its key and the start flag;
 * the shot adds no length.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BriefingMissionInfoShot : PresentationShotBase
    {
        public BriefingMissionInfoShot( string briefingText_, string briefingTextKey_, bool isStart_)
        {
            messages.Add(duration, new BriefingMissionInfoMessage()
            {
                IsStart = isStart_,
                Briefing = briefingText_,
                BriefingKey = briefingTextKey_
            });
        }
    }
}
