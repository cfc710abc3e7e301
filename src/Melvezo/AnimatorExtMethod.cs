using UnityEngine;

namespace Melvezo
{
    public static class AnimatorExtMethod
    {
        /// <summary>
        /// The name whose hash is given, among the animator's clip names; null when none matches.
        /// </summary>
        public static string GetHashName(this Animator animator, int hash)
        {
            var controller = animator.runtimeAnimatorController;
            if (controller == null)
                return null;
            foreach (var clip in controller.animationClips)
            {
                if (clip != null && Animator.StringToHash(clip.name) == hash)
                    return clip.name;
            }
            return null;
        }
    }
}
