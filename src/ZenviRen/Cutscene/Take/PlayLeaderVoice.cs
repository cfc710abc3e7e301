/*
 * Queues one shot that plays a voice line for the named leader, chosen by voice type and index,
 * and optionally waits while it plays.
 */
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class PlayLeaderVoice : TakeBase
    {
        [JsonProperty]
        public string LeaderName;
        [JsonProperty]
        public VoiceHelper.VoiceType VoiceType;
        [JsonProperty]
        public int VoiceIndex;
        [JsonProperty]
        public bool WaitDuringPlay;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.PlayLeaderVoice(LeaderName, VoiceType, VoiceIndex, WaitDuringPlay); });
        }
    }
}
