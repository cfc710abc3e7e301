using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

namespace ZenviRen.Sound
{
    public partial class SoundTag
    {
        /// <summary>
        /// A sound group the tagged object plays, of a kind, after a delay in seconds.
        /// </summary>
        [Serializable]
        public class SoundInfo
        {
            public string SoundGroupName;
            public SoundType SType;
            public float Delay;
        }

        public List<SoundInfo> SoundInfos = new List<SoundInfo>();

        /// <summary>
        /// The loops playing, for StopLoop.
        /// </summary>
        private List<SoundGroupVariation> variations = new List<SoundGroupVariation>();
    }
}
