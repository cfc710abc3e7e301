/*
 * Cutscene take whose single shot asks the dialogue to play the world-map transition found at the
 * deserialized Path.
 */
namespace ZenviRen.Cutscene.Take
{
    public class PlayWorldmapTransition : TakeBase
    {
        [Newtonsoft.Json.JsonProperty]
        public string Path;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot( ()=>
            {
                dialogue.PlayWorldmapTransition(Path);
            });
        }
    }
}
