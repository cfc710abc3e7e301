/*
 * Cutscene take whose single shot hides the speech bubble of the configured slot, or every bubble
 * when IsHideAll is set.
 */
using EvtaRel;

namespace ZenviRen.Cutscene.Take
{
    public class HideSlotSpeechBubble : TakeBase
    {
        [Newtonsoft.Json.JsonProperty]
        public SlotEnum SlotEnum;

        [Newtonsoft.Json.JsonProperty]
        public bool IsHideAll;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot( ()=>
            {
                dialogue.HideSlotSpeechBubble(SlotEnum, IsHideAll);
            });
        }
    }
}
