using UnityEngine;

namespace Melvezo
{
    public partial class AnimationRandomStart
    {
        /// <summary>
        /// The window, in seconds of the clip, the start time is picked from; both zero means the
        /// whole clip.
        /// </summary>
        public float Begin;
        public float End;

        Animation anim;
    }
}
