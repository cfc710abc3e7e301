/*
 * Shows and hides a cut-in image through the dialogue. CutIn shows the image, holds and then hides
 * it in one take. ShowCutIn and HideCutIn split this into two takes, so other takes can run while
 * the image stays up.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class CutIn : TakeBase
    {
        [JsonProperty]
        public string ImagePath;

        [JsonProperty]
        public float Scale = 1.0f;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.ShowCutIn(ImagePath, Scale); });

            // The hold sits between the two shots, so the hide shot runs only after the controller
            // gets past the hold.
            controller.AddHold();

            controller.AddShot(dialogue.HideCutIn);
        }
    }

    public class ShowCutIn : TakeBase
    {
        [JsonProperty]
        public string ImagePath;

        [JsonProperty]
        public float Scale = 1.0f;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => { dialogue.ShowCutIn(ImagePath, Scale); });
        }
    }

    public class HideCutIn : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.HideCutIn);
        }
    }
}
