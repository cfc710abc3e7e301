using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// An effect part that is set up again each time it is shown.
    /// </summary>
    public class FxPrefabController : MonoBehaviour
    {
        /// <summary>
        /// Starts the part's particles over from nothing.
        /// </summary>
        public void OnInit()
        {
            foreach (var particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.Clear(true);
                particle.Play(true);
            }
        }
    }
}
