/*
 * Turns scripted attack and shake takes into shots queued on the cutscene controller. Both act
 * only when the dialogue is a WorldmapDialogue and queue nothing otherwise. An attack queues two
 * shots in order: first the projectile flying from From to To, then the hit reaction on the
 * character named by To.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Attack : TakeBase
    {
        [JsonProperty]
        public string From;

        [JsonProperty]
        public string To;

        [JsonProperty]
        public string ProjectilePath;

        [JsonProperty]
        public string HitEffectPath;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(() => { worldmapDialogue.FireProjectile(From, To, ProjectilePath, HitEffectPath); });

                controller.AddShot(() => { worldmapDialogue.HitCharacter(To); });
            }
        }
    }

    public class Shake : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (dialogue is WorldmapDialogue worldmapDialogue)
            {
                controller.AddShot(worldmapDialogue.ShakeBoxAll);
            }
        }
    }
}
