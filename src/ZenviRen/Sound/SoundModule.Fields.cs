using UnityEngine;

namespace ZenviRen.Sound
{
    public partial class SoundModule
    {
        /// <summary>
        /// The creator prefab (Resources/MasterAudio/DynamicSoundGroupCreator) that dynamic groups
        /// are built under, loaded on first use.
        /// </summary>
        private GameObject creatorPrefab;
    }
}
