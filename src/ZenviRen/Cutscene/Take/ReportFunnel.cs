/*
 * Cutscene take whose shot does not touch the dialogue: it sends the deserialized funnel text out
 * as a ReportFunnelMessage when the shot runs.
 */
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene.Take
{
    public class ReportFunnel : TakeBase
    {
        [Newtonsoft.Json.JsonProperty]
        public string funnelInfo;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(CreateMessage);
        }
        
        private void CreateMessage()
        {
            var msg = new ReportFunnelMessage();
            msg.FunnelInfo = funnelInfo;
            msg.Dispatch();
        }
    }
}
