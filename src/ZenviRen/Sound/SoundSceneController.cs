using DarkTonic.MasterAudio;
using Melvezo;
using UnityEngine;

namespace ZenviRen.Sound
{
    /// <summary>
    /// Keeps the sound scene's objects, the sound manager and the playlist controllers, for the
    /// whole run: once it is registered they outlive every scene the states load.
    /// </summary>
    public class SoundSceneController : Module
    {
        public override void OnRegistered()
        {
            var soundManager = MasterAudio.SafeInstance;
            if (soundManager != null)
                Object.DontDestroyOnLoad(soundManager.transform.root.gameObject);

            foreach (PlaylistController controller in Object.FindObjectsOfType(typeof(PlaylistController)))
                Object.DontDestroyOnLoad(controller.transform.root.gameObject);
        }
    }
}
