/*
 * Once per activation, dispatches an OnGraphStartMessage carrying EventName, skipping this while
 * Director is null. It then clears Active, so the message is not repeated.
 */
using IxmeZa;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    [System.Serializable]
    public class SendMessageBehaviour : TimelineScriptObject
    {
        public string EventName;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (Active == false)
                return;

            if (Director == null)
                return;

            new OnGraphStartMessage().Dispatch(EventName);

            Active = false;
        }
    }
}
