// Stand-in for DarkTonic's MasterAudio: the sound manager, its sound groups, buses and playlists, as
// state that the game's calls change (no audio is played).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MusicSetting
    {
        public string songName;
        public AudioClip clip;
        public MasterAudio.CustomSongStartTimeMode songStartTimeMode;
        public float customStartTime;
    }

    public class GroupBus
    {
        public string busName;
        public bool isMuted;
    }

    /// <summary>
    /// What a play call did: the variation that plays, or null when the group was missing.
    /// </summary>
    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation;
    }

    /// <summary>
    /// The scene's sound manager. Its sound groups are the MasterAudioGroup objects below it, each
    /// group on a bus of groupBuses by name; its static calls act on the one in the scene and on the
    /// scene's playlist controllers.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        public enum ItemSpatialBlendType
        {
            ForceTo2D,
            ForceTo3D,
            ForceToCustom,
        }

        public enum CustomSongStartTimeMode
        {
            Beginning,
            SpecificTime,
        }

        /// <summary>
        /// A named list of songs.
        /// </summary>
        public class Playlist
        {
            public enum CrossfadeTimeMode
            {
                UseMasterSetting,
                Override,
            }

            public string playlistName;
            public List<MusicSetting> MusicSettings = new List<MusicSetting>();
            public CrossfadeTimeMode crossfadeMode;
            public float crossFadeTime = 1f;
        }

        public List<Playlist> musicPlaylists = new List<Playlist>();
        public List<GroupBus> groupBuses = new List<GroupBus>();

        static bool s_PlaylistsMuted;

        public static MasterAudio Instance { get { return FindObjectOfType<MasterAudio>(); } }

        public static MasterAudio SafeInstance { get { return Instance; } }

        #region Sound groups

        public static bool SoundGroupExists(string sType)
        {
            return GrabGroup(sType, false) != null;
        }

        public static MasterAudioGroup GrabGroup(string sType, bool logIfMissing = true)
        {
            var instance = Instance;
            if (instance != null)
            {
                foreach (var group in instance.GetComponentsInChildren<MasterAudioGroup>(true))
                {
                    if (group.name == sType)
                        return group;
                }
            }
            if (logIfMissing)
                Debug.LogWarning("MasterAudio: no Sound Group named " + sType);
            return null;
        }

        public static List<string> RuntimeSoundGroupNames
        {
            get
            {
                var names = new List<string>();
                var instance = Instance;
                if (instance != null)
                {
                    foreach (var group in instance.GetComponentsInChildren<MasterAudioGroup>(true))
                        names.Add(group.name);
                }
                return names;
            }
        }

        /// <summary>
        /// The group goes at once, its sounds stopped.
        /// </summary>
        public static void DeleteSoundGroup(string sType)
        {
            var group = GrabGroup(sType, false);
            if (group == null)
                return;
            group.StopAll();
            DestroyImmediate(group.gameObject);
        }

        public static List<SoundGroupVariation> GetAllVariationsOfGroup(string sType)
        {
            var group = GrabGroup(sType);
            return group != null ? group.groupVariations : new List<SoundGroupVariation>();
        }

        public static bool IsSoundGroupPlaying(string sType)
        {
            var group = GrabGroup(sType, false);
            return group != null && group.ActiveVoices > 0;
        }

        /// <summary>
        /// Plays a variation of the group: the one named, else the first that is not playing, else the
        /// first. Null when the group or the named variation is missing.
        /// </summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null,
            bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            // In this stub, timeToSchedulePlay, isChaining and isSingleSubscribedPlay are ignored.
            // In MasterAudio, a scheduled time starts the sound at that DSP time rather than at
            // once.
            return Play(sType, null, volumePercentage, pitch, delaySoundTime, variationName);
        }

        public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f,
            float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            // timeToSchedulePlay is ignored here as well, so the sound starts at once or after
            // delaySoundTime only.
            return Play(sType, sourcePosition, volumePercentage, pitch, delaySoundTime, variationName);
        }

        public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f,
            float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            Play(sType, sourcePosition, volumePercentage, pitch, delaySoundTime, variationName);
        }

        static PlaySoundResult Play(string sType, Vector3? position, float volumePercentage, float? pitch,
            float delaySoundTime, string variationName)
        {
            var group = GrabGroup(sType);
            if (group == null)
                return null;
            var variation = group.PickVariation(variationName);
            if (variation == null)
            {
                Debug.LogWarning("MasterAudio: no variation " + variationName + " in Sound Group " + sType);
                return null;
            }
            if (position.HasValue)
                variation.transform.position = position.Value;
            variation.Play(volumePercentage, pitch, delaySoundTime);
            return new PlaySoundResult { ActingVariation = variation };
        }

        public static void StopAllOfSound(string sType)
        {
            var group = GrabGroup(sType, false);
            if (group != null)
                group.StopAll();
        }

        /// <summary>
        /// Fades the group's volume over fadeTime seconds of game time; at the end the group may be
        /// stopped and its volume set back to its original one, then the callback runs.
        /// </summary>
        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime,
            Action completionCallback = null, bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            var group = GrabGroup(sType);
            if (group != null)
                group.FadeTo(newVolume, fadeTime, completionCallback, willStopAfterFade, willResetVolumeAfterFade);
        }

        #endregion

        #region Buses

        /// <summary>
        /// Null without a sound manager in the scene.
        /// </summary>
        public static List<GroupBus> GroupBuses
        {
            get
            {
                var instance = Instance;
                return instance != null ? instance.groupBuses : null;
            }
        }

        public static GroupBus GrabBusByName(string busName)
        {
            var buses = GroupBuses;
            return buses != null ? buses.Find(b => b.busName == busName) : null;
        }

        public static void MuteBus(string busName)
        {
            SetBusMute(busName, true);
        }

        public static void UnmuteBus(string busName)
        {
            SetBusMute(busName, false);
        }

        static void SetBusMute(string busName, bool isMuted)
        {
            var bus = GrabBusByName(busName);
            if (bus == null)
            {
                Debug.LogWarning("MasterAudio: no bus named " + busName);
                return;
            }
            bus.isMuted = isMuted;
            foreach (var group in GroupsOfBus(busName))
                group.ApplySettings();
        }

        public static void StopBus(string busName)
        {
            foreach (var group in GroupsOfBus(busName))
                group.StopAll();
        }

        static List<MasterAudioGroup> GroupsOfBus(string busName)
        {
            var groups = new List<MasterAudioGroup>();
            var instance = Instance;
            if (instance != null)
            {
                foreach (var group in instance.GetComponentsInChildren<MasterAudioGroup>(true))
                {
                    if (group.busName == busName)
                        groups.Add(group);
                }
            }
            return groups;
        }

        #endregion

        #region Playlists

        /// <summary>
        /// Muted playlists go on playing, unheard.
        /// </summary>
        public static bool PlaylistsMuted
        {
            get { return s_PlaylistsMuted; }
            set
            {
                s_PlaylistsMuted = value;
                foreach (var controller in PlaylistController.Instances)
                    controller.ApplyMute();
            }
        }

        /// <summary>
        /// The scene's playlist controller, or null.
        /// </summary>
        public static PlaylistController OnlyPlaylistController
        {
            get
            {
                var controllers = PlaylistController.Instances;
                return controllers.Count > 0 ? controllers[0] : null;
            }
        }

        public static Playlist GrabPlaylist(string playlistName, bool logErrorIfNotFound = true)
        {
            var instance = Instance;
            if (instance != null)
            {
                foreach (var playlist in instance.musicPlaylists)
                {
                    if (playlist.playlistName == playlistName)
                        return playlist;
                }
            }
            if (logErrorIfNotFound)
                Debug.LogError("MasterAudio: no Playlist named " + playlistName);
            return null;
        }

        /// <summary>
        /// The playlist controller switches to the playlist and plays its first song.
        /// </summary>
        public static void StartPlaylist(string playlistName)
        {
            ChangePlaylistByName(playlistName, true);
        }

        public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true)
        {
            var controller = OnlyPlaylistController;
            if (controller == null)
            {
                Debug.LogError("MasterAudio: no Playlist Controller for " + playlistName);
                return;
            }
            controller.ChangePlaylist(playlistName, playFirstClip);
        }

        public static void TriggerPlaylistClip(string clipName)
        {
            var controller = OnlyPlaylistController;
            if (controller != null)
                controller.TriggerPlaylistClip(clipName);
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

        public static void PauseAllPlaylists()
        {
            foreach (var controller in PlaylistController.Instances.ToArray())
                controller.PausePlaylist();
        }

        public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
        {
            var controller = OnlyPlaylistController;
            if (controller != null)
                controller.FadeToVolume(targetVolume, fadeTime);
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            foreach (var controller in PlaylistController.Instances.ToArray())
                controller.FadeToVolume(targetVolume, fadeTime);
        }

        #endregion
    }

    /// <summary>
    /// A volume moving to a target over game time.
    /// </summary>
    class VolumeFade
    {
        public float From;
        public float To;
        public float Duration;
        public float Elapsed;
        public Action Completed;

        /// <summary>
        /// The volume after deltaTime more seconds; Done once the target is reached.
        /// </summary>
        public float Step(float deltaTime)
        {
            Elapsed += deltaTime;
            if (Duration <= 0f || Elapsed >= Duration)
                return To;
            return Mathf.Lerp(From, To, Elapsed / Duration);
        }

        public bool Done { get { return Duration <= 0f || Elapsed >= Duration; } }
    }

    /// <summary>
    /// A sound group: its variations are the SoundGroupVariation objects below it.
    /// </summary>
    public class MasterAudioGroup : MonoBehaviour
    {
        public string busName;
        public float groupMasterVolume = 1f;
        /// <summary>
        /// This stub never applies spatialBlendType or spatialBlend to the AudioSources. In
        /// MasterAudio they set how 2D or 3D the group's sounds play.
        /// </summary>
        public MasterAudio.ItemSpatialBlendType spatialBlendType;
        public float spatialBlend;

        float? originalVolume;
        VolumeFade fade;

        /// <summary>
        /// The volume the group started with.
        /// </summary>
        public float OriginalVolume { get { return originalVolume ?? groupMasterVolume; } }

        public List<SoundGroupVariation> groupVariations
        {
            get { return new List<SoundGroupVariation>(GetComponentsInChildren<SoundGroupVariation>(true)); }
        }

        public int ActiveVoices
        {
            get { return groupVariations.FindAll(v => v.IsPlaying).Count; }
        }

        internal bool IsBusMuted
        {
            get
            {
                var bus = MasterAudio.GrabBusByName(busName);
                return bus != null && bus.isMuted;
            }
        }

        void Start()
        {
            originalVolume = groupMasterVolume;
        }

        void Update()
        {
            if (fade == null)
                return;
            groupMasterVolume = fade.Step(Time.deltaTime);
            ApplySettings();
            if (fade.Done)
            {
                var done = fade.Completed;
                fade = null;
                done();
            }
        }

        internal SoundGroupVariation PickVariation(string variationName)
        {
            var variations = groupVariations;
            if (variationName != null)
                return variations.Find(v => v.name == variationName);
            if (variations.Count == 0)
                return null;
            // In this stub, weights play no part in the choice, which takes the first idle
            // variation. MasterAudio picks among the variations at random, and a higher weight
            // gives a variation more chances.
            return variations.Find(v => !v.IsPlaying) ?? variations[0];
        }

        internal void StopAll()
        {
            foreach (var variation in groupVariations)
                variation.Stop();
        }

        internal void ApplySettings()
        {
            foreach (var variation in groupVariations)
                variation.ApplySettings(this);
        }

        internal void FadeTo(float newVolume, float fadeTime, Action completionCallback, bool willStopAfterFade,
            bool willResetVolumeAfterFade)
        {
            fade = new VolumeFade { From = groupMasterVolume, To = newVolume, Duration = fadeTime };
            fade.Completed = () =>
            {
                if (willStopAfterFade)
                    StopAll();
                if (willResetVolumeAfterFade)
                {
                    groupMasterVolume = OriginalVolume;
                    ApplySettings();
                }
                if (completionCallback != null)
                    completionCallback();
            };
            if (fadeTime <= 0f)
                Update();
        }
    }

    /// <summary>
    /// One sound of a group, played by the AudioSource on its object; a delayed play counts as
    /// playing while it waits.
    /// </summary>
    public class SoundGroupVariation : MonoBehaviour
    {
        public int weight = 1;

        float playVolume = 1f;
        bool waiting;
        float playAt;

        public AudioSource VarAudio
        {
            get
            {
                var source = GetComponent<AudioSource>();
                return source != null ? source : gameObject.AddComponent<AudioSource>();
            }
        }

        public AudioSource Source { get { return VarAudio; } }

        public bool IsPlaying { get { return waiting || VarAudio.isPlaying; } }

        public void Stop()
        {
            waiting = false;
            VarAudio.Stop();
        }

        internal void Play(float volumePercentage, float? pitch, float delay)
        {
            Stop();
            playVolume = volumePercentage;
            if (pitch.HasValue)
                VarAudio.pitch = pitch.Value;
            var group = GetComponentInParent<MasterAudioGroup>();
            if (group != null)
                ApplySettings(group);
            if (delay > 0f)
            {
                waiting = true;
                playAt = Time.time + delay;
            }
            else
            {
                VarAudio.Play();
            }
        }

        internal void ApplySettings(MasterAudioGroup group)
        {
            VarAudio.volume = playVolume * group.groupMasterVolume;
            VarAudio.mute = group.IsBusMuted;
        }

        void Update()
        {
            if (waiting && Time.time >= playAt)
            {
                waiting = false;
                VarAudio.Play();
            }
        }
    }

    /// <summary>
    /// Plays one playlist at a time, song by song on its AudioSource, telling its listeners when the
    /// song changes and when one ends. A song whose clip has a known length is followed by the next
    /// when it ends; after the last the playlist starts over.
    /// </summary>
    public class PlaylistController : MonoBehaviour
    {
        public enum PlaylistStates
        {
            NotInScene,
            Stopped,
            Playing,
            Paused,
            Crossfading,
        }

        static readonly List<PlaylistController> s_Instances = new List<PlaylistController>();

        internal static List<PlaylistController> Instances
        {
            get
            {
                s_Instances.RemoveAll(c => c == null);
                return s_Instances;
            }
        }

        public event Action<string> SongChanged;
        public event Action<string> SongEnded;

        MasterAudio.Playlist currentPlaylist;
        int songIndex = -1;
        string currentSongName;
        bool paused;
        float playlistVolume = 1f;
        VolumeFade fade;

        void Awake()
        {
            s_Instances.Add(this);
        }

        void OnDestroy()
        {
            s_Instances.Remove(this);
        }

        void Update()
        {
            if (fade != null)
            {
                PlaylistVolume = fade.Step(Time.deltaTime);
                if (fade.Done)
                {
                    var done = fade.Completed;
                    fade = null;
                    if (done != null)
                        done();
                }
            }

            // A song that has run its length ends and the next one follows.
            var source = ActiveAudioSource;
            if (currentSongName != null && !paused && source.clip != null && source.clip.length > 0f && !source.isPlaying)
                PlayNextSong();
        }

        /// <summary>
        /// Empty when no playlist was started.
        /// </summary>
        public string PlaylistName
        {
            get { return currentPlaylist != null ? currentPlaylist.playlistName : string.Empty; }
        }

        public PlaylistStates PlaylistState
        {
            get
            {
                if (currentSongName == null)
                    return PlaylistStates.Stopped;
                if (paused)
                    return PlaylistStates.Paused;
                return ActiveAudioSource.isPlaying ? PlaylistStates.Playing : PlaylistStates.Stopped;
            }
        }

        public AudioSource ActiveAudioSource
        {
            get
            {
                var source = GetComponent<AudioSource>();
                return source != null ? source : gameObject.AddComponent<AudioSource>();
            }
        }

        public AudioSource CurrentPlaylistSource { get { return ActiveAudioSource; } }

        /// <summary>
        /// The clip of the song now played, or null.
        /// </summary>
        public AudioClip CurrentPlaylistClip
        {
            get { return currentSongName != null ? ActiveAudioSource.clip : null; }
        }

        public float PlaylistVolume
        {
            get { return playlistVolume; }
            set
            {
                playlistVolume = value;
                ActiveAudioSource.volume = value;
            }
        }

        /// <summary>
        /// The volume moves to targetVolume over fadeTime seconds of game time, then the callback runs.
        /// </summary>
        public void FadeToVolume(float targetVolume, float fadeTime, Action callback = null)
        {
            fade = new VolumeFade { From = playlistVolume, To = targetVolume, Duration = fadeTime, Completed = callback };
            if (fadeTime <= 0f)
                Update();
        }

        public void PausePlaylist()
        {
            if (currentSongName == null)
                return;
            paused = true;
            ActiveAudioSource.Pause();
        }

        public void UnpausePlaylist()
        {
            if (!paused)
                return;
            paused = false;
            ActiveAudioSource.UnPause();
        }

        internal void ApplyMute()
        {
            ActiveAudioSource.mute = MasterAudio.PlaylistsMuted;
        }

        internal void ChangePlaylist(string playlistName, bool playFirstClip)
        {
            var playlist = MasterAudio.GrabPlaylist(playlistName);
            if (playlist == null)
                return;
            EndSong();
            currentPlaylist = playlist;
            songIndex = -1;
            if (playFirstClip)
                PlayNextSong();
        }

        internal void StopPlaylist()
        {
            EndSong();
            songIndex = -1;
        }

        internal void PlayNextSong()
        {
            if (currentPlaylist == null || currentPlaylist.MusicSettings.Count == 0)
                return;
            // This stub always wraps to the first song after the last, with no shuffle and no
            // setting to stop at the end. MasterAudio's playlist controller offers both.
            PlaySong((songIndex + 1) % currentPlaylist.MusicSettings.Count);
        }

        public void PlayRandomSong()
        {
            if (currentPlaylist == null || currentPlaylist.MusicSettings.Count == 0)
                return;
            PlaySong(UnityEngine.Random.Range(0, currentPlaylist.MusicSettings.Count));
        }

        internal void TriggerPlaylistClip(string clipName)
        {
            if (currentPlaylist == null)
                return;
            int index = currentPlaylist.MusicSettings.FindIndex(s => s.songName == clipName);
            if (index < 0)
            {
                Debug.LogError("MasterAudio: no song " + clipName + " in Playlist " + currentPlaylist.playlistName);
                return;
            }
            PlaySong(index);
        }

        void PlaySong(int index)
        {
            // Songs change at once here, since crossFadeTime and crossfadeMode are never read and
            // the state never becomes Crossfading. MasterAudio instead crossfades between two
            // audio sources.
            EndSong();
            songIndex = index;
            var song = currentPlaylist.MusicSettings[index];
            var source = ActiveAudioSource;
            source.clip = song.clip;
            source.loop = false;
            source.volume = playlistVolume;
            source.mute = MasterAudio.PlaylistsMuted;
            source.Play();
            if (song.songStartTimeMode == MasterAudio.CustomSongStartTimeMode.SpecificTime)
                source.time = song.customStartTime;
            paused = false;
            currentSongName = song.songName;
            if (SongChanged != null)
                SongChanged(currentSongName);
        }

        void EndSong()
        {
            paused = false;
            ActiveAudioSource.Stop();
            if (currentSongName == null)
                return;
            var ended = currentSongName;
            currentSongName = null;
            if (SongEnded != null)
                SongEnded(ended);
        }
    }

    /// <summary>
    /// A set of sound groups (DynamicSoundGroup children, each with DynamicGroupVariation children
    /// holding an AudioSource) that CreateItems adds to the sound manager and RemoveItems takes out.
    /// </summary>
    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        /// <summary>
        /// A group's busIndex counts these fixed choices before the creator's own buses.
        /// </summary>
        public const int HardCodedBusOptions = 2;

        public enum CreateItemsWhen
        {
            FirstEnableOnly,
            EveryEnable,
        }

        /// <summary>
        /// Nothing in this stub reads createOnAwake, reUseMode or removeGroupsOnSceneChange, and it
        /// has no Awake or OnEnable. Groups are therefore made only when CreateItems is called,
        /// whereas MasterAudio's creator makes them itself when it is enabled.
        /// </summary>
        public bool createOnAwake = true;
        public bool removeGroupsOnSceneChange = true;
        public CreateItemsWhen reUseMode;
        public List<GroupBus> groupBuses = new List<GroupBus>();

        /// <summary>
        /// Groups that already exist are left as they are.
        /// </summary>
        public void CreateItems()
        {
            var instance = MasterAudio.SafeInstance;
            if (instance == null)
            {
                Debug.LogError("MasterAudio: no sound manager to create Sound Groups in");
                return;
            }

            foreach (var bus in groupBuses)
            {
                if (MasterAudio.GrabBusByName(bus.busName) == null)
                    instance.groupBuses.Add(new GroupBus { busName = bus.busName });
            }

            foreach (var dynamicGroup in GetComponentsInChildren<DynamicSoundGroup>(true))
            {
                if (MasterAudio.SoundGroupExists(dynamicGroup.name))
                    continue;

                var groupObject = new GameObject(dynamicGroup.name);
                groupObject.transform.SetParent(instance.transform, false);
                var group = groupObject.AddComponent<MasterAudioGroup>();
                int busIndex = dynamicGroup.busIndex - HardCodedBusOptions;
                group.busName = busIndex >= 0 && busIndex < groupBuses.Count ? groupBuses[busIndex].busName : dynamicGroup.busName;

                foreach (var dynamicVariation in dynamicGroup.groupVariations)
                {
                    var variationObject = new GameObject(dynamicVariation.name);
                    variationObject.transform.SetParent(groupObject.transform, false);
                    var source = variationObject.AddComponent<AudioSource>();
                    // In this stub, only clip and loop carry over to the new AudioSource, and
                    // volume, pitch and the other source settings stay at their defaults.
                    // MasterAudio builds each variation from a copy of the whole variation object.
                    var original = dynamicVariation.GetComponent<AudioSource>();
                    if (original != null)
                    {
                        source.clip = original.clip;
                        source.loop = original.loop;
                    }
                    variationObject.AddComponent<SoundGroupVariation>().weight = dynamicVariation.weight;
                }
            }
        }

        public void RemoveItems()
        {
            foreach (var groupName in NamesOfGroupToRemove())
                MasterAudio.DeleteSoundGroup(groupName);
        }

        public List<string> NamesOfGroupToRemove()
        {
            var names = new List<string>();
            foreach (var dynamicGroup in GetComponentsInChildren<DynamicSoundGroup>(true))
                names.Add(dynamicGroup.name);
            return names;
        }
    }

    public class DynamicSoundGroup : MonoBehaviour
    {
        public string busName;
        public int busIndex;

        public List<DynamicGroupVariation> groupVariations
        {
            get { return new List<DynamicGroupVariation>(GetComponentsInChildren<DynamicGroupVariation>(true)); }
        }
    }

    public class DynamicGroupVariation : MonoBehaviour
    {
        public int weight = 1;
    }
}
