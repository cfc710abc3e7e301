namespace ZenviRen.Sound
{
    /// <summary>
    /// Where a playlist was left: the song and the seconds into it.
    /// </summary>
    public class PlaylistRecord
    {
        public string SongName;
        public float LastTimeInSec;
    }
}
