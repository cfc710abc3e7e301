/*
 * Queues a single BlockAnotherAction message when built; it adds no length, so Build returns
 * duration unchanged.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BlockAnotherActionShot : PresentationShotBase
    {
        public BlockAnotherActionShot()
        {
        }

        public override float Build()
        {
            messages.Add(duration, new BlockAnotherAction());

            return duration;
        }
    }
}
