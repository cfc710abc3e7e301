/*
 * Preloads a sound into the "UsedUrgently" group while shots are built, then queues one shot that
 * plays it with an optional delay and wait.
 */
using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class SoundEffect : TakeBase
    {
        [JsonProperty]
        public string SoundName;
        [JsonProperty]
        public float Delay;
        [JsonProperty]
        public bool WaitDuringPlay = true;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            var soundModule = GameSystem.FindModule<Sound.SoundModule>();
            // Loading happens at build time, before the shot plays the sound, not inside the shot.
            soundModule.LoadSoundGroups("UsedUrgently", new[] { SoundName });

            controller.AddShot(() => { dialogue.PlaySoundEffect(SoundName, WaitDuringPlay, Delay); });
        }
    }
}
