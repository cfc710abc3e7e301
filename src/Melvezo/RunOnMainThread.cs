using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// The object that runs work handed over from other threads on the main thread. Its object
    /// lives for the whole run, so a restart leaves it in place.
    /// </summary>
    public class RunOnMainThread : MonoBehaviour
    {
        public const string GAMEOBJECT_NAME = "RunOnMainThread";
    }
}
