/*
 * On each enable, an auto-playing Animation's default clip is started at a random time between
 * Begin and End, after both are fitted to the clip's length.
 */
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// This script picks a random point and plays the specified animation from it.
    /// </summary>
    [RequireComponent(typeof(Animation))]
    [AddComponentMenu("SUF/AnimationRandomStart")]
    public partial class AnimationRandomStart : MonoBehaviour
    {
        /// <summary>
        /// Caching here works because Unity calls Awake before OnEnable.
        /// </summary>
        private void Awake()
        {
            anim = GetComponent<Animation>();
        }

        private void OnEnable()
        {
            if (!anim.playAutomatically)
            {
                return;
            }
            
            AnimationClip curClip = anim.clip;
            // Both zero means the whole clip: for a 2-second clip End becomes 2, so play starts
            // anywhere from 0 to 2. The fields keep these adjusted values.
            if (this.Begin == 0f && this.End == 0f)
            {
                this.End = curClip.length;
            }
            this.End = Mathf.Min(this.End, curClip.length);
            this.Begin = Number.Clamp(0f, this.Begin, this.End);
            AnimationState state = this.anim[curClip.name];
            if (state == null)
            {
                Debug.LogWarning("AnimationRandomStart.OnEnable(): Can't find the state for clip: " + curClip.name);
                return;
            }
            
            state.time = Random.Range(this.Begin, this.End);
        }
    }
}
