// Stand-in for DarkTonic's MasterAudio: the sound manager and its playlists, as state that the
// game's calls change (no audio is played).
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// A named list of songs.
    /// </summary>
    public class Playlist
    {
        public string playlistName;
        public List<MusicSetting> MusicSettings = new List<MusicSetting>();
    }

    public class MusicSetting
    {
        public string songName;
    }

    /// <summary>
    /// The scene's sound manager. Its static calls act on the one in the scene, holding its
    /// playlists, and on the scene's playlist controllers.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        public List<Playlist> musicPlaylists = new List<Playlist>();

        static readonly List<KeyValuePair<string, Vector3>> s_PlayingSounds = new List<KeyValuePair<string, Vector3>>();

        static MasterAudio Instance { get { return FindObjectOfType<MasterAudio>(); } }

        internal static Playlist GrabPlaylist(string playlistName)
        {
            var instance = Instance;
            if (instance == null)
                return null;
            foreach (var playlist in instance.musicPlaylists)
            {
                if (playlist.playlistName == playlistName)
                    return playlist;
            }
            return null;
        }

        /// <summary>
        /// The sound plays at the position until StopAllOfSound.
        /// </summary>
        public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition)
        {
            s_PlayingSounds.Add(new KeyValuePair<string, Vector3>(sType, sourcePosition));
        }

        public static void StopAllOfSound(string sType)
        {
            s_PlayingSounds.RemoveAll(p => p.Key == sType);
        }

        /// <summary>
        /// The first playlist controller switches to the playlist and plays its first song.
        /// </summary>
        public static void StartPlaylist(string playlistName)
        {
            var controllers = PlaylistController.Instances;
            if (controllers.Count == 0)
            {
                Debug.LogError("MasterAudio.StartPlaylist(): No Playlist Controller: " + playlistName);
                return;
            }
            controllers[0].StartPlaylist(playlistName);
        }

        public static void StopPlaylist()
        {
            foreach (var controller in PlaylistController.Instances.ToArray())
                controller.StopPlaylist();
        }

        public static void TriggerNextPlaylistClip()
        {
            foreach (var controller in PlaylistController.Instances.ToArray())
                controller.PlayNextSong();
        }
    }

    /// <summary>
    /// Plays one playlist at a time, song by song, telling its listeners when the song changes and
    /// when one ends.
    /// </summary>
    public class PlaylistController : MonoBehaviour
    {
        static readonly List<PlaylistController> s_Instances = new List<PlaylistController>();

        internal static List<PlaylistController> Instances
        {
            get
            {
                s_Instances.RemoveAll(c => c == null);
                return s_Instances;
            }
        }

        public event System.Action<string> SongChanged;
        public event System.Action<string> SongEnded;

        Playlist currentPlaylist;
        int songIndex = -1;
        string currentSongName;

        void Awake()
        {
            s_Instances.Add(this);
        }

        void OnDestroy()
        {
            s_Instances.Remove(this);
        }

        internal void StartPlaylist(string playlistName)
        {
            var playlist = MasterAudio.GrabPlaylist(playlistName);
            if (playlist == null)
            {
                Debug.LogError("PlaylistController.StartPlaylist(): No such playlist: " + playlistName);
                return;
            }
            EndSong();
            currentPlaylist = playlist;
            songIndex = -1;
            PlayNextSong();
        }

        internal void StopPlaylist()
        {
            EndSong();
            currentPlaylist = null;
            songIndex = -1;
        }

        /// <summary>
        /// After the last song the playlist starts over.
        /// </summary>
        internal void PlayNextSong()
        {
            if (currentPlaylist == null || currentPlaylist.MusicSettings.Count == 0)
                return;
            EndSong();
            songIndex = (songIndex + 1) % currentPlaylist.MusicSettings.Count;
            var song = currentPlaylist.MusicSettings[songIndex];
            currentSongName = song.songName;
            if (SongChanged != null)
                SongChanged(currentSongName);
        }

        void EndSong()
        {
            if (currentSongName == null)
                return;
            var ended = currentSongName;
            currentSongName = null;
            if (SongEnded != null)
                SongEnded(ended);
        }
    }
}
