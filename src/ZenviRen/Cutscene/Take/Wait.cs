/*
 * Pauses the cutscene for Duration seconds by taking a lock named "Take.Wait" and freeing it from
 * a delayed tween.
 */
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Wait : TakeBase
    {
        [JsonProperty]
        public float Duration;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                // The lock and the later free call must use the same name.
                CutsceneController.Lock("Take.Wait");
                // WaitTakeDuration is set when the shot runs, before the tween is created.
                controller.WaitTakeDuration = Duration;

                var delayTween = DOVirtualEx.DelayedCallFix(Duration, () => { CutsceneController.Free("Take.Wait"); }, false);
                controller.AddToTweenKeeper(delayTween);
            });
        }
    }
}
