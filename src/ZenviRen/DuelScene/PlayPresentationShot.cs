/*
 * Wraps a presentation shot in an execution so it can travel through the execution stream.
 */
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class PlayPresentationShot : ExecutionBase
    {
        public PlayPresentationShot(IPresentationShot shot)
        {
            Shot = shot;
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public IPresentationShot Shot { get; private set; }
    }
}
