using Melvezo;

namespace ZenviRen.Sound
{
    /// <summary>
    /// A timeline's sound clip starting, sent filtered by "PlayTimelineSound": a playlist to start
    /// (TimelinePlaylist) or a sound group to play after Delay seconds.
    /// </summary>
    public class OnSoundPlayableMessage : MessageBase
    {
        public SoundType SType;
        public string SoundGroupName;
        public float Delay;
    }
}
