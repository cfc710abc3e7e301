using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class AllOutAttackLeaderFocusCut
    {
        /// <summary>
        /// The object stretched over the parent that holds the cut; destroying it removes the cut.
        /// </summary>
        private GameObject gameObjectContainer;

        /// <summary>
        /// The leader focus timeline, under the container.
        /// </summary>
        public PlayableDirectorHelper AllOutStartPresentationTimeline { get; private set; }
    }
}
