/*
 * Loads, plays and releases the game's audio through the MasterAudio library, and keeps music,
 * ambience and sound-effect state consistent across screen changes. Sound groups are created from
 * prefabs that carry a DynamicSoundGroupCreator, from group data read from a JSON table, or from
 * Resources, and each batch's names are recorded under a keyword in dynamicCache so
 * UnLoadByKeyword can delete them later, except for the EssentialSounds set. InitBeforeBundleLoad
 * has to run before keyword unloads, because it fills SoundGroupRepository and creates the
 * essential set that UnLoadByKeyword reads. Music goes through PlayInternal, which saves the
 * position of the playlist it leaves so later calls can resume it, while ReserveForFadeOut and
 * ChangePlaylistSilently drive timed volume changes through tweens held in fields that
 * KillFadeTimers cancels. Screen-state messages reach OnStateSwitch, which picks ambience and
 * music and releases on-demand groups and leader voices.
 */
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using Newtonsoft.Json;
using IxmeZa;
using ZenviRen.AssetBundle;
using static ZenviRen.Data.DB;
using DarkTonic.MasterAudio;

#region Sound Utils
namespace ZenviRen.Sound
{
    public partial class SoundModule : Module
    {
        #region Fields
        /// <summary>
        /// Soundgroup data repository that is loaded from bundle. 
        /// </summary>
        public static Dictionary<string, SoundGroupData> SoundGroupRepository = new Dictionary<string, SoundGroupData>();

        public static bool IsDebugging;

        /// <summary>
        /// Name of the combat playlist last chosen by PlayMainDuelPlaylist or
        /// PlayAnyMainDuelPlaylist, including the CombatDefault fallback name; ChangeDuelPlaylist
        /// does not change it.
        /// </summary>
        public string DuelMainPlaylist { get; private set; }
        /// <summary>
        /// Menu playlist that ReturnToMenuPlaylist goes back to; PlayMenuPlaylist sets it only for
        /// DeckEditor, Shop, MainMenu and WorldMap, while ChangePlaylistSilently sets it for any
        /// target as soon as it is called.
        /// </summary>
        public Playlist MenuMainPlaylist { get; private set; }
        public bool IsVoiceLoaded { get; private set; }

        /// <summary>
        /// Spatial blend written onto a group when UseSpatialBlend is on; with the default 0.5 lane
        /// sounds sit halfway between 2D and 3D.
        /// </summary>
        public float BlendRatio = 0.5f;
        /// <summary>
        /// Chooses between the two lane modes of PlaySoundByLane and PlaySoundByLaneAndForget: a
        /// custom blend with fixed positions at x = -0.5, 0 and 0.5, or full 3D with the side
        /// positions derived from SpeakerAngle.
        /// </summary>
        public bool UseSpatialBlend = true;
        /// <summary>
        /// Angle in degrees used only in full 3D lane mode; AngleToVector turns it into the
        /// right-lane position, and the left lane mirrors it on x.
        /// </summary>
        public float SpeakerAngle;
        /// <summary>
        /// These three timings, in seconds, are what OnStateSwitch passes to
        /// ChangePlaylistSilently: the wait before fading out, the silence between playlists, and
        /// the fade time used for both the fade-out and the fade-in.
        /// </summary>
        public float WaitDuration = 1f;
        public float SilentDuration = 1f;
        public float FadeDuration = 1.5f;
        /// <summary>
        /// Dip cycle used by ReserveForFadeOut: after PlayingTime seconds the music fades to
        /// MinVolume, and SilentTime seconds after that fade starts it returns to full; MinVolume
        /// defaults to 0, so the dip is to silence unless it is set.
        /// </summary>
        public float PlayingTime = 40f;
        public float SilentTime = 60f;
        public float MinVolume;

        /// <summary>
        /// Name last passed to PlayInternal, kept as given rather than lowered;
        /// ChangePlaylistSilently compares it with the target name to decide whether a transition
        /// is needed.
        /// </summary>
        private string currentPlaylist;

        /// <summary>
        /// isLoaded is set only when LoadAllSoundAssets finishes and isIncludedBundleLoaded only
        /// when InitBeforeBundleLoad completes every step, so a failed attempt leaves the flag
        /// false and a later call runs the loading again.
        /// </summary>
        private bool isLoaded;
        private bool isIncludedBundleLoaded;

        /// <summary>
        /// Voice creators kept alive by PreloadVoices until UnloadVoices removes their groups and
        /// destroys them.
        /// </summary>
        private readonly List<DynamicSoundGroupCreator> loadedVoiceCreators = new List<DynamicSoundGroupCreator>();
        /// <summary>
        /// Lowered creator names whose removal UnloadVoices has deferred while their voices fade
        /// out; LoadLeaderVoice removes an entry to cancel that deferred removal and keep the
        /// creator loaded.
        /// </summary>
        private readonly HashSet<string> voiceUnloadReservedLower = new HashSet<string>();
        /// <summary>
        /// Leader names parsed from patch-bundle asset names that start with "voice";
        /// HasLeaderVoice and PreloadVoices look them up lowered, so an entry only matches if it
        /// was stored in lower case.
        /// </summary>
        private readonly HashSet<string> leadersWithVoiceNames = new HashSet<string>();

        /// <summary>
        /// Result of the latest PlayVoiceAndTrack call; each call replaces it, so only the most
        /// recent voice can be checked or stopped.
        /// </summary>
        private PlaySoundResult lastSpokenVoice;

        /// <summary>
        /// Set to the App level by InitBeforeBundleLoad.
        /// </summary>
        public AssetBundleModule.BundleLevel DownloadedBundleLevel { get; set; }
        
        /// <summary>
        /// Playlist to play when a result screen (DuelResult, RankResult, LabArenaResult) is
        /// reached; OnStateSwitch plays it once and resets it to None, and leaves the music alone
        /// when it is None.
        /// </summary>
        public Playlist PlaylistBuffer;

        /// <summary>
        /// PlayerPrefs keys; the Toggle methods store 1 for on and -1 for off, and a missing key
        /// reads as 1.
        /// </summary>
        private const string VOICE_ENABLED = "VoiceEnabled";
        private const string PLAYLIST_ENABLED = "PlaylistEnabled";
        private const string SFX_ENABLED = "SfxEnabled";
        #endregion Fields


        /// <summary>
        /// Last song and playback time per playlist name, written by SaveLatestPlaylistProgress and
        /// read by PlayInternal when resuming; keys are the controller's playlist names and lookups
        /// are case-sensitive.
        /// </summary>
        private Dictionary<string, PlaylistRecord> recordForEachPlaylist = new Dictionary<string, PlaylistRecord>();

        /// <summary>
        /// Pending tweens of the ReserveForFadeOut cycle: fadeOutTimer waits at full volume for the
        /// dip, fadeInTimer waits during the dip for the return; each is set back to null when it
        /// fires, which lets KillFadeTimers and PlayMenuPlaylist tell which phase is pending.
        /// </summary>
        private Tween fadeOutTimer;
        private Tween fadeInTimer;

        /// <summary>
        /// State of the ChangePlaylistSilently sequence; the three flags are set together when a
        /// transition starts and cleared one by one as it passes the fade-out, silent and fade-in
        /// phases, and they are read only while transitionTween is non-null. transitionTarget is
        /// the playlist the silent phase will start and can be replaced while the transition runs.
        /// </summary>
        private Tween transitionTween;
        private Playlist transitionTarget;
        private bool isTransitionWaiting;
        private bool isTransitionSilent;
        private bool isTransitionEnd;

        // Ambience
        private string currentAmbience;

        #region Dynamic SoundGroups
        /// <summary>
        /// Keys into dynamicCache: groups under EssentialSounds are never deleted by
        /// UnLoadByKeyword, and UsedUrgently collects groups loaded on demand when a play request
        /// finds them missing.
        /// </summary>
        public const string FOR_ESSENTIAL = "EssentialSounds";
        public const string FOR_DUEL = "UsedInDuel";
        public const string FOR_URGENT = "UsedUrgently";

        // Includes excluded app includcation list and others no sound tool provides managed by cache.
        private Dictionary<string, HashSet<string>> dynamicCache = new Dictionary<string, HashSet<string>>();

        // When loading essential sounds in app bundle, 
        // This is the prefix path if sounds excluded application's list.
        private const string APPINCLUDED_PREFIX = "sounds/prefabs/";

        /// <summary>
        /// SoundGroup data resource path.
        /// </summary>
        public const string SOUND_DATA_PATH = "Assets/BundleResources/App/Data/SoundGroupData.bytes";
        #endregion Dynamic SoundGroups

        #region SoundGroup Data
        /// <summary>
        /// Reads SOUND_DATA_PATH with the "Assets/BundleResources/App/" prefix and ".bytes" suffix
        /// removed, loads the text through BundleResources.LoadEncodedText and replaces
        /// SoundGroupRepository with the parsed dictionary. On a failed load the old repository is
        /// kept and false is returned, which stops InitBeforeBundleLoad.
        /// </summary>
        private bool LoadSoundGroupData()
        {
            string dataPath = 
                SOUND_DATA_PATH.RemovePrefix("Assets/BundleResources/App/").RemoveSuffix(".bytes");

            var bunzipContents = BundleResources.LoadEncodedText(dataPath);
            if (bunzipContents == null)
            {
                Debug.LogError("Bundle sound data load failed.");
                return false;
            }

            // The loaders look keys up with lowered group names, so the keys must be lowercase;
            // each value carries the MasterAudio group name, its bundle name and its bus name.
            SoundGroupRepository =
                JsonConvert.DeserializeObject<Dictionary<string, SoundGroupData>>(bunzipContents);
            return true;
        }
        #endregion

        #region Core Loading/Setting
        /// <summary>
        /// Applies the saved audio settings, starts the main menu playlist and asks the
        /// SoundInspector on the MasterAudio object to apply its settings. Each Toggle call writes
        /// its value back to PlayerPrefs, so this also rewrites every stored value as 1 or -1.
        /// </summary>
        public override void OnRegistered()
        {
            var playlistEnabled = PlayerPrefs.GetInt(PLAYLIST_ENABLED, 1);
            var sfxEnabled = PlayerPrefs.GetInt(SFX_ENABLED, 1);
            var voiceEnabled = PlayerPrefs.GetInt(VOICE_ENABLED, 1);

            // A stored 0 counts as on for voice only; ToggleVoice itself writes -1 for off, so an
            // off choice saved by it is kept.
            if (voiceEnabled == 0) voiceEnabled = 1;

            TogglePlaylist(playlistEnabled == 1);
            ToggleSfxSounds(sfxEnabled == 1);
            ToggleVoice(voiceEnabled == 1);

            // false makes the main menu music start from the beginning rather than from a recorded
            // position.
            PlayMenuPlaylist(Playlist.MainMenu, false);

            if (MasterAudio.Instance != null)
            {
                // The component is used without a null check, so the MasterAudio object is
                // expected to carry a SoundInspector.
                SoundInspector soundInspector = MasterAudio.Instance.gameObject.GetComponent<SoundInspector>();
                soundInspector.ApplySettings();
            }
        }
        #endregion Functions

        #region Change Settings
        /// <summary>
        /// Must be called before any sound group load.
        /// </summary>
        public void InitBeforeBundleLoad()
        {
            // Once a pass has completed, later calls return here. The order of the steps matters:
            // the repository is needed by LoadByBundleName, and the essential set must exist
            // before names are added to it.
            if (isIncludedBundleLoaded) return;

            DownloadedBundleLevel = AssetBundleModule.BundleLevel.App;

            // If the group data cannot be loaded nothing else runs and the flag stays false, so
            // the next call starts over.
            if (!LoadSoundGroupData()) return;

            // UnLoadByKeyword indexes this entry directly, so it has to exist before any unload;
            // the dictionary indexer would throw KeyNotFoundException otherwise.
            if (!dynamicCache.ContainsKey(FOR_ESSENTIAL)) dynamicCache.Add(FOR_ESSENTIAL, new HashSet<string>());

            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            // Every sound prefab in the app bundle is instantiated, its creator builds its groups,
            // and the clone is destroyed right away; a missing name list only logs a warning and
            // loading continues.
            var assetNames =
                assetBundleModule.GetAllAssetNames("sounds/prefabs" +
                                                    AssetBundleModule.APP_BUNDLE_SUFFIX, true);
            if (assetNames == null)
            {
                Debug.LogWarning("Unable to get sound asset names.");
            }
            else
            {
                for (int i = 0; i < assetNames.Length; i++)
                {
                    GameObject unused;
                    LoadWithCreator(assetNames[i], APPINCLUDED_PREFIX, out unused, true);
                }
            }

            // Load included to-be-managed-dynamic sounds into dynamicCache.
            if (!LoadByBundleName(FOR_ESSENTIAL, $"sounds/prefabs/dynamic/common")) return;

            // Every group MasterAudio reports at this point is marked essential, not only the ones
            // loaded in this method, so later keyword unloads leave the whole startup set in
            // place; a false result from LoadByBundleName skips this and leaves the flag unset.
            foreach (var item in MasterAudio.RuntimeSoundGroupNames)
            {
                dynamicCache[FOR_ESSENTIAL].Add(item);
            }

            isIncludedBundleLoaded = true;
        }

        /// <summary>
        /// Calls InitBeforeBundleLoad first so the repository and essential set exist, then loads
        /// the patch-bundle prefabs. isLoaded is set only by LoadAllSoundAssets, so if the patch
        /// name list is unavailable a later Init tries again, and InitBeforeBundleLoad returns at
        /// once if it had already completed.
        /// </summary>
        public void Init()
        {
            if (!isLoaded)
            {
                InitBeforeBundleLoad();

                // Load App-Excluded sounds.
                LoadAllSoundAssets();
            }
        }

        /// <summary>
        /// Walks the patch bundle's sound prefab names. Voice prefabs are not loaded here; only the
        /// leader name is recorded so PreloadVoices can load that leader's voice later. Every other
        /// prefab goes through LoadWithCreator with the app-included prefix, and its clone is
        /// destroyed after its groups are created unless destroyAfter is false.
        /// </summary>
        private void LoadAllSoundAssets(bool destroyAfter = true)
        {
            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            var assetNames = assetBundleModule.GetAllAssetNames("sounds/prefabs" +
                                                                AssetBundleModule.PATCH_BUNDLE_SUFFIX, true);
            if (assetNames == null)
            {
                Debug.LogWarning("Unable to get sound asset names.");
                return;
            }

            for (int i = 0; i < assetNames.Length; i++)
            {
                var assetName = assetNames[i];
                // The "voice" test is case-sensitive; after the "voice_" prefix is removed, the
                // leader name is the text from the start up to the first underscore, cut out with
                // SubstringByIndex.
                if (assetName.StartsWith("voice"))
                {
                    var trimmed = assetName.RemovePrefix("voice_");
                    int sep = trimmed.IndexOf("_");
                    string leaderName = trimmed.SubstringByIndex(0, sep);

                    leadersWithVoiceNames.Add(leaderName);
                }
                else
                {
                    LoadWithCreator(assetName, destroyAfter);
                }
            }

            // Set even when some prefabs failed, since LoadWithCreator only logs a warning and
            // returns false for them.
            isLoaded = true;
        }
        #endregion Init/Commmon Sound Load

        #region Common SoundGroup Manipulation
        /// <summary>
        /// Loads assetName from Sounds/Prefabs path.
        /// Automatically destroys it or not.
        /// </summary>
        /// <param name="creatorName">name of asset which is prefab containing MA creator</param>
        /// <param name="destroyAfter">Defines the prefab should be destroyed after sound group creation.</param>
        public static bool LoadWithCreator(string creatorName, bool destroyAfter = true)
        {
            // Convenience overload that uses the app-included prefix and discards the created
            // object.
            GameObject ignored;
            return LoadWithCreator(creatorName, APPINCLUDED_PREFIX, out ignored, destroyAfter);
        }

        /// <summary>
        /// Loads prefab which has sound groups.
        /// </summary>
        /// <param name="creatorName">name of asset which is prefab containing MA creator</param>
        public static bool LoadWithCreator(string creatorName, string bundlePrefix, out GameObject creator,
            bool destroyAfter = true)
        {
            // The path is bundlePrefix followed directly by creatorName, so the prefix must end
            // with a slash as APPINCLUDED_PREFIX does.
            var loadedPrefab = BundleResources.Load<GameObject>(bundlePrefix + creatorName);

            if (loadedPrefab == null)
            {
                Debug.LogWarning($"{creatorName} load failed");
                creator = null;
                return false;
            }

            var clone = Object.Instantiate(loadedPrefab, Vector3.zero, Quaternion.identity);
            // Instantiate appends "(Clone)" to the name; copying the prefab name back lets
            // LoadLeaderVoice and UnloadVoices match creators by name.
            clone.name = loadedPrefab.name;

            var creatorInstance = clone.GetComponent<DynamicSoundGroupCreator>();
            if (creatorInstance != null)
            {
                // A prefab without a creator component is still instantiated and the call still
                // returns true.
                creatorInstance.CreateItems();
            }

            if (destroyAfter)
            {
                // DestroyImmediate is used while editing and Destroy at runtime, where the object
                // stays until the end of the frame.
                if (EditorApplicationAccess.IsEditing)
                    Object.DestroyImmediate(clone.gameObject);
                else
                    Object.Destroy(clone.gameObject);
            }

            // When destroyAfter is true the caller receives an object that is destroyed or
            // scheduled for destruction; only callers passing false, such as LoadLeaderVoice, use
            // it afterwards.
            creator = clone;

            return true;
        }

        /// <summary>
        /// Plays a MasterAudio group by name, loading it on demand into the UsedUrgently set if it
        /// is not registered, and returns null if it still cannot be found. The on-demand path uses
        /// the SoundModule lookup without a null check, so it needs the module to be registered.
        /// For example, pitch null with pitchRandomRange 0.2 gives 1 plus a value between -0.1 and
        /// 0.1, so a pitch between 0.9 and 1.1.
        /// </summary>
        public static PlaySoundResult PlaySoundGroup(string groupName, float volumePercentage = 1f,
            float? pitch = null, float delaySoundTime = 0f,
            string variationName = null,
            double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false,
            float pitchRandomRange = 0f)
        {
            // The pitch varies by up to half the range either way.
            if (pitchRandomRange > 0f)
                pitch = (pitch ?? 1f) + Random.Range(-pitchRandomRange, pitchRandomRange) * 0.5f;

            if (!MasterAudio.SoundGroupExists(groupName))
            {
                var soundModule = GameSystem.FindModule<SoundModule>();
                // Groups loaded here stay until UnLoadByKeyword(FOR_URGENT) runs, which
                // OnStateSwitch does on entering DeckEditor, Shop, Battle, Guild or MainMenu.
                soundModule.LoadSoundGroups(FOR_URGENT, new[] { groupName });

                if (!MasterAudio.SoundGroupExists(groupName)) return null;
            }

            return MasterAudio.PlaySound(groupName, volumePercentage, pitch, delaySoundTime, variationName,
                timeToSchedulePlay, isChaining, isSingleSubscribedPlay);
        }
        #endregion SoundGroup Manipulation

        #region Dynamic Voice Load/Unload
        /// <summary>
        /// Check if leader with leaderName has specific voice.
        /// </summary>
        public bool HasLeaderVoice(string leaderName)
        {
            // Null or empty names return false before ToLower is called.
            if (leaderName.IsNullOrEmpty()) return false;
            string loweredName = leaderName.ToLower();

            return leadersWithVoiceNames.Contains(loweredName);
        }
        
        /// <summary>
        /// Plays a voice without the on-demand loading of PlaySoundGroup, so the group must already
        /// exist through PreloadVoices; whatever MasterAudio.PlaySound returns replaces
        /// lastSpokenVoice.
        /// </summary>
        public PlaySoundResult PlayVoiceAndTrack(string soundGroupName, string variationName, float delay)
        {
            if (soundGroupName.IsNullOrEmpty()) return null;

            lastSpokenVoice = MasterAudio.PlaySound(soundGroupName, variationName: variationName, delaySoundTime: delay);
            return lastSpokenVoice;
        }
        
        /// <summary>
        /// Reflects only the voice started by the latest PlayVoiceAndTrack; earlier voices that are
        /// still sounding are not seen.
        /// </summary>
        public bool IsAnyVoicePlaying()
        {
            return lastSpokenVoice != null && lastSpokenVoice.ActingVariation.IsPlaying;
        }

        /// <summary>
        /// Stops that variation directly, with no fade.
        /// </summary>
        public void StopLastVoice()
        {
            if (IsAnyVoicePlaying()) lastSpokenVoice.ActingVariation.Stop();
        }

        /// <summary>
        /// For each leader, resolves the original leader name, lowers it and loads its voice prefab
        /// only if a voice asset was found for that name in LoadAllSoundAssets. LoadLeaderVoice
        /// returns null when the voice is already loaded or a deferred unload was just cancelled,
        /// so no creator is tracked twice. Loaded creators are marked DontDestroyOnLoad so they
        /// survive scene loads.
        /// </summary>
        public void PreloadVoices(List<string> leaderNames)
        {
            foreach (var leaderName in leaderNames)
            {
                var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(leaderName);
                string loweredName = originalLeaderName.ToLower();
                
                if (!leadersWithVoiceNames.Contains(loweredName)) continue;

                var loadedCreator = LoadLeaderVoice(loweredName);
                if(loadedCreator == null) continue;
                
                loadedVoiceCreators.Add(loadedCreator);
                Object.DontDestroyOnLoad(loadedCreator);
            }   
        }
        
        /// <summary>
        /// Releases every preloaded voice creator. A creator whose groups are silent has its groups
        /// removed and its object destroyed at once. If any of its groups still has active voices,
        /// those groups fade to 0 over 2 seconds and removal is deferred by 2.5 seconds, half a
        /// second after the fade ends, with the lowered creator name recorded so LoadLeaderVoice
        /// can cancel it.
        /// </summary>
        public void UnloadVoices()
        {
            if (loadedVoiceCreators == null) return;
            
            foreach (var creator in loadedVoiceCreators)
            {
                bool hasActiveVoices = false;
                // Each group the creator reports is checked; groups MasterAudio no longer knows
                // are skipped.
                var namesOfVoice = creator.NamesOfGroupToRemove();
                
                foreach (var voiceName in namesOfVoice)
                {
                    var group = MasterAudio.GrabGroup(voiceName, false);
                    if (group == null) continue;
                    
                    if (group.ActiveVoices > 0)
                    {
                        hasActiveVoices = true;
                        MasterAudio.FadeSoundGroupToVolume(group.name, 0f, 2.0f, null, true, true);   
                    }
                }
                
                if (hasActiveVoices)
                {
                    var reservedCreator = creator;
                    string loweredName = reservedCreator.name.ToLower();
                    voiceUnloadReservedLower.Add(loweredName);

                    // The callback acts only if the reservation is still present; if
                    // LoadLeaderVoice removed it meanwhile, the creator and its groups stay loaded
                    // and stay in loadedVoiceCreators.
                    IxmeZa.DOVirtualEx.DelayedCallFix(2.5f, () =>
                    {
                        if (voiceUnloadReservedLower.Contains(loweredName))
                        {
                            voiceUnloadReservedLower.Remove(loweredName);
                            loadedVoiceCreators.Remove(reservedCreator);

                            reservedCreator.RemoveItems();
                            if (reservedCreator.gameObject != null)
                                Object.Destroy(reservedCreator.gameObject);
                        }
                    });
                }
                else
                {
                    creator.RemoveItems();
                    if (creator.gameObject != null)
                        Object.Destroy(creator.gameObject);
                }
            }

            // After the loop only creators with a pending deferred removal stay in the list, so
            // the deferred callback can still find them; creators destroyed above are dropped by
            // the name test, because Destroy keeps their objects alive until the frame ends and
            // the null test alone would not catch them.
            loadedVoiceCreators.RemoveAll(x => x.gameObject == null || !voiceUnloadReservedLower.Contains(x.name.ToLower()));
        }

        /// <summary>
        /// Builds the prefab name "Voice_" + leaderName + language suffix; each listed language
        /// maps to "_EN" and any other language throws ArgumentOutOfRangeException. For a leader
        /// "abc" the prefab is "Voice_abc_EN", compared in lower case as "voice_abc_en". Returns
        /// the creator component only when a new creator was loaded.
        /// </summary>
        private DynamicSoundGroupCreator LoadLeaderVoice(string leaderName, bool destroyAfter = false)
        {
            string langSuffix;
            var curLang = LocalizationDataRepository.TargetLanguage;
            switch (curLang)
            {
                case Localization.Language.English:
                case Localization.Language.Korean:
                case Localization.Language.Traditional_Chinese:
                case Localization.Language.Simplified_Chinese:
                case Localization.Language.Japanese:
                case Localization.Language.German:
                case Localization.Language.Spanish:
                case Localization.Language.French:
                case Localization.Language.Thai:
                case Localization.Language.Portuguese:
                    langSuffix = "_EN";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            StringBuilder builder = new StringBuilder();
            builder.Append("Voice_").Append(leaderName).Append(langSuffix);
            string loweredName = builder.ToString().ToLower();
            
            // An unload of this voice deferred by UnloadVoices is cancelled by removing the
            // reservation; the creator is still loaded and tracked, so null is returned and
            // nothing new is created.
            if (voiceUnloadReservedLower.Contains(loweredName))
            {
                voiceUnloadReservedLower.Remove(loweredName);
                return null;
            }
            
            // Already loaded: null keeps PreloadVoices from tracking a duplicate.
            if (loadedVoiceCreators.Exists(x => x.transform.name.ToLower().Equals(builder.ToString().ToLower())))
            {
                return null;
            }

            GameObject creator;
            // destroyAfter defaults to false here, so the clone survives and its creator component
            // can be tracked.
            if (LoadWithCreator(builder.ToString(), APPINCLUDED_PREFIX, out creator, destroyAfter))
            {
                return creator.GetComponent<DynamicSoundGroupCreator>();
            }

            // A leader whose voice prefab failed to load is forgotten, so HasLeaderVoice then
            // returns false and later preloads skip it.
            leadersWithVoiceNames.Remove(leaderName);

            return null;
        }
        #endregion Dynamic Voice Load/Unload

        #region Dynamic SoundGroup Manipulation
        /// <summary>
        /// Loads soundgroups with bundleName that are in info's array.
        /// </summary>
        public bool LoadByBundleName(string keyword, string bundleName)
        {
            // Loads, under the given keyword, the groups named by the assets of the app variant of
            // bundleName, then the patch variant only when AssetBundleModule reports ReadyFully.
            // When the patch bundle is not ready the result says whether the app list was found;
            // otherwise it reflects only the patch list, so a found app list with a missing patch
            // list returns false.
            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            var appBundleAssetNames =
                assetBundleModule.GetAllAssetNames(bundleName +
                                                    AssetBundleModule.APP_BUNDLE_SUFFIX, false);
            if (appBundleAssetNames != null)
            {
                LoadSoundGroups(keyword, appBundleAssetNames);
            }

            var retrieveFromPatchBundle = false;
            var bundleModule = GameSystem.FindModule<AssetBundleModule>();
            if (bundleModule.CurrentStatus == AssetBundleModule.Status.ReadyFully)
            {
                retrieveFromPatchBundle = true;
            }
            if (!retrieveFromPatchBundle) return appBundleAssetNames != null;
            
            var patchBundleAssetNames =
                assetBundleModule.GetAllAssetNames(bundleName +
                                                   AssetBundleModule.PATCH_BUNDLE_SUFFIX,
                    false);

            if (patchBundleAssetNames != null)
            {
                LoadSoundGroups(keyword, patchBundleAssetNames);
            }


            return patchBundleAssetNames != null;
        }

        /// <summary>
        /// Loads soundgroup asset from reading given data.
        /// </summary>
        public IEnumerator LoadSoundGroupsAsync(string keyword, string[] groupNames)
        {
            // Coroutine form of LoadSoundGroups that loads each group prefab asynchronously,
            // yielding once per group that needs loading. No group is registered until the loop
            // ends and a single CreateItems call runs, so callers have to run it as a coroutine
            // and wait for it to finish before playing these groups.
            HashSet<string> container;
            if (!dynamicCache.TryGetValue(keyword, out container))
            {
                container = new HashSet<string>();
                dynamicCache.Add(keyword, container);
            }

            // creatorPrefab is cached after the first Resources load and shared by the three
            // loading methods.
            if (creatorPrefab == null)
            {
                creatorPrefab = Resources.Load<GameObject>("MasterAudio/DynamicSoundGroupCreator");
            }

            if (creatorPrefab == null)
            {
                Debug.LogError("DynamicSoundGroupCreator creation failed. Aborting...");
                yield break;
            }

            var clone = Object.Instantiate(creatorPrefab);
            var creator = clone.GetComponent<DynamicSoundGroupCreator>();

            // createOnAwake is off so instantiating the template creates nothing before groups are
            // attached, and RemoveItems is called before any group is added.
            creator.createOnAwake = false;
            creator.removeGroupsOnSceneChange = false;
            creator.reUseMode = DynamicSoundGroupCreator.CreateItemsWhen.EveryEnable;

            creator.RemoveItems();

            /* Build all necessary soundgroups */
            List<string> busNames = new List<string>();
            // busNames mirrors the template's bus names so the loop can tell when a bus has to be
            // appended.
            foreach (var busInCreator in creator.groupBuses)
            {
                busNames.Add(busInCreator.busName);
            }

            foreach (var groupName in groupNames)
            {
                var loweredGroupName = groupName.ToLower();
                // Repository keys are lowercase, so the requested name is lowered for the lookup,
                // for example "UI_Btn_Hit" becomes "ui_btn_hit"; the name MasterAudio uses comes
                // from the data.
                if (!SoundGroupRepository.ContainsKey(loweredGroupName))
                {
                    Debug.LogWarning($"Cannot find {loweredGroupName} in repository");
                    continue;
                }

                var groupData = SoundGroupRepository[loweredGroupName];

                // Groups that already exist are skipped and not added to this keyword's set, so
                // unloading the keyword leaves groups it did not create.
                if (MasterAudio.SoundGroupExists(groupData.SoundGroupName)) continue;

                var loadProcess =
                    Melvezo.WaitFor.Return(BundleResources.LoadAsync<GameObject>(
                        groupData.BundleName + "/" + loweredGroupName));
                yield return loadProcess;

                var loadedDynamicSoundGroup = loadProcess.Value;

                if (loadedDynamicSoundGroup == null)
                {
                    Debug.LogWarning($"{loweredGroupName} at bundle {groupData.BundleName} cannot be found.");
                    continue;
                }

                var instance = Object.Instantiate(loadedDynamicSoundGroup, creator.transform);
                instance.name = groupData.SoundGroupName;

                var soundGroup = instance.GetComponent<DynamicSoundGroup>();
                soundGroup.busName = groupData.BusName;

                // A bus named in the data but absent from the template is appended to the
                // creator's bus list. The index is the bus's position in that list plus
                // HardCodedBusOptions, so a bus at position 2 gets HardCodedBusOptions + 2.
                if (!busNames.Contains(soundGroup.busName))
                {
                    GroupBus newBus = new GroupBus();
                    newBus.busName = groupData.BusName;

                    creator.groupBuses.Add(newBus);
                    busNames.Add(groupData.BusName);
                }

                soundGroup.busIndex =
                    creator.groupBuses.FindIndex(x => x.busName.Equals(groupData.BusName)) +
                    DynamicSoundGroupCreator.HardCodedBusOptions;

                // The recorded name is SoundGroupName, the name MasterAudio uses, which is what
                // UnLoadByKeyword passes to DeleteSoundGroup.
                container.Add(groupData.SoundGroupName);
            }

            // CreateItems registers all attached groups in one call; the creator object is then
            // destroyed, and the groups are deleted later by UnLoadByKeyword.
            creator.CreateItems();

            Object.Destroy(creator.gameObject);
        }

        /// <summary>
        /// Loads soundgroup asset from reading given data.
        /// </summary>
        public void LoadSoundGroups(string keyword, string[] groupNames)
        {
            // Synchronous counterpart of LoadSoundGroupsAsync, used by PlaySoundGroup and the lane
            // methods to load a missing group on the spot. Unknown or unfound names are skipped
            // with a warning, and a call where every name is skipped still instantiates and
            // destroys an empty creator.
            HashSet<string> container;
            if (!dynamicCache.TryGetValue(keyword, out container))
            {
                container = new HashSet<string>();
                dynamicCache.Add(keyword, container);
            }

            if (creatorPrefab == null)
            {
                creatorPrefab = Resources.Load<GameObject>("MasterAudio/DynamicSoundGroupCreator");
            }

            if (creatorPrefab == null)
            {
                Debug.LogError("DynamicSoundGroupCreator creation failed. Aborting...");
                return;
            }

            var clone = Object.Instantiate(creatorPrefab);
            var creator = clone.GetComponent<DynamicSoundGroupCreator>();

            creator.createOnAwake = false;
            creator.removeGroupsOnSceneChange = false;
            creator.reUseMode = DynamicSoundGroupCreator.CreateItemsWhen.EveryEnable;

            creator.RemoveItems();

            /* Build all necessary soundgroups */
            List<string> busNames = new List<string>();
            foreach (var busInCreator in creator.groupBuses)
            {
                busNames.Add(busInCreator.busName);
            }

            foreach (var groupName in groupNames)
            {
                var loweredGroupName = groupName.ToLower();
                if (!SoundGroupRepository.ContainsKey(loweredGroupName))
                {
                    Debug.LogWarning($"Cannot find {loweredGroupName} in repository");
                    continue;
                }

                var groupData = SoundGroupRepository[loweredGroupName];

                // The existence check uses SoundGroupName while the repository lookup uses the
                // lowered key, so both must refer to the same group for an already registered
                // group to be skipped.
                if (MasterAudio.SoundGroupExists(groupData.SoundGroupName)) continue;

                var loadedDynamicSoundGroup =
                    BundleResources.Load<GameObject>(groupData.BundleName + "/" + loweredGroupName);
                if (loadedDynamicSoundGroup == null)
                {
                    Debug.LogWarning($"{loweredGroupName} at bundle {groupData.BundleName} cannot be found.");
                    continue;
                }

                var instance = Object.Instantiate(loadedDynamicSoundGroup, creator.transform);
                instance.name = groupData.SoundGroupName;

                var soundGroup = instance.GetComponent<DynamicSoundGroup>();
                soundGroup.busName = groupData.BusName;

                // With a template holding buses MenuUI and Ambient, a group on a bus named Voice
                // is appended at position 2 and gets HardCodedBusOptions + 2; a second Voice group
                // in the same call reuses that entry.
                if (!busNames.Contains(soundGroup.busName))
                {
                    GroupBus newBus = new GroupBus();
                    newBus.busName = groupData.BusName;

                    creator.groupBuses.Add(newBus);
                    busNames.Add(groupData.BusName);
                }

                soundGroup.busIndex =
                    creator.groupBuses.FindIndex(x => x.busName.Equals(groupData.BusName)) +
                    DynamicSoundGroupCreator.HardCodedBusOptions;

                container.Add(groupData.SoundGroupName);
            }

            creator.CreateItems();

            Object.Destroy(creator.gameObject);
        }

        /// <summary>
        /// Loads groups from Resources under "Sounds/Prefabs/" + name instead of bundles, without
        /// consulting SoundGroupRepository, and names each group exactly as requested. Every group
        /// goes on the MenuUI bus and no bus is appended, so if the template has no MenuUI bus
        /// FindIndex returns -1 and the index becomes HardCodedBusOptions - 1.
        /// </summary>
        public void LoadSoundGroupsFromResources(string keyword, string[] groupNames)
        {
            HashSet<string> container;
            if (!dynamicCache.TryGetValue(keyword, out container))
            {
                container = new HashSet<string>();
                dynamicCache.Add(keyword, container);
            }

            if (creatorPrefab == null)
            {
                creatorPrefab = Resources.Load<GameObject>("MasterAudio/DynamicSoundGroupCreator");
            }

            if (creatorPrefab == null)
            {
                Debug.LogError("DynamicSoundGroupCreator creation failed. Aborting...");
                return;
            }

            var clone = Object.Instantiate(creatorPrefab);
            var creator = clone.GetComponent<DynamicSoundGroupCreator>();

            creator.createOnAwake = false;
            creator.removeGroupsOnSceneChange = false;
            creator.reUseMode = DynamicSoundGroupCreator.CreateItemsWhen.EveryEnable;

            creator.RemoveItems();


            /* Build all necessary soundgroups */
            foreach (var groupName in groupNames)
            {
                // Null or empty entries are skipped before any lookup.
                if (groupName.IsNullOrEmpty())
                    continue;

                if (MasterAudio.SoundGroupExists(groupName)) continue;

                var loadedDynamicSoundGroup = Resources.Load<GameObject>("Sounds/Prefabs/" + groupName);
                if (loadedDynamicSoundGroup == null)
                {
                    Debug.LogWarning($"{groupName} cannot be found.");
                    continue;
                }

                var instance = Object.Instantiate(loadedDynamicSoundGroup, creator.transform);
                instance.name = groupName;

                var soundGroup = instance.GetComponent<DynamicSoundGroup>();
                soundGroup.busName = "MenuUI";

                soundGroup.busIndex =
                    creator.groupBuses.FindIndex(x => x.busName.Equals("MenuUI")) +
                    DynamicSoundGroupCreator.HardCodedBusOptions;

                container.Add(groupName);
            }

            creator.CreateItems();

            Object.Destroy(creator.gameObject);
        }

        /// <summary>
        /// Releases the keyword's groups and everything loaded on demand; both passes keep
        /// essential and playing groups.
        /// </summary>
        public void UnLoadByKeywordAndUrgent(string keyword)
        {
            UnLoadByKeyword(keyword);
            UnLoadByKeyword(FOR_URGENT);
        }
        
        /// <summary>
        /// Deletes created sound groups that registeed for given keyword.
        /// </summary>
        public void UnLoadByKeyword(string keyword)
        {
            // A keyword never used does nothing. The keyword's set is cleared after the loop even
            // for groups kept because they were playing or essential, so those groups stay
            // registered and a later unload of this keyword no longer deletes them.
            if (!dynamicCache.ContainsKey(keyword))
            {
                return;
            }

            var targets = dynamicCache[keyword];
            foreach (var groupName in targets)
            {
                // A group is deleted only when it is still registered, not playing and not in the
                // essential set; that set must exist, see InitBeforeBundleLoad.
                if (MasterAudio.SoundGroupExists(groupName) 
                    && !MasterAudio.IsSoundGroupPlaying(groupName)
                    && !dynamicCache[FOR_ESSENTIAL].Contains(groupName))
                {
                    MasterAudio.DeleteSoundGroup(groupName);
                }
            }

            // Empty Group Cache
            targets.Clear();
        }
        #endregion Manipulation

        #region Playlist Manipulation
        /// <summary>
        /// Maps the Playlist enum to MasterAudio playlist names. MainMenu asks
        /// SeasonalControlModule with "MainMenuSoundtrack" and "MainMenuScene" and uses
        /// "MainMenuScene" directly when that module is absent. Values not listed, None included,
        /// give an empty string, which PlayInternal ignores.
        /// </summary>
        public static string ConvertPlaylistEnum(Playlist song)
        {
            var seasonModule = GameSystem.FindModule<SeasonalControlModule>();

            switch (song)
            {
                case Playlist.MainMenu:
                    if (seasonModule != null)
                        return seasonModule.GetSeasonPlaylist("MainMenuSoundtrack", "MainMenuScene");
                    return "MainMenuScene";
                case Playlist.CombatDefault:
                    return "CombatTheme1";
                case Playlist.WorldMap:
                    return "WorldMapScene";
                case Playlist.OriginalComicsScene:
                    return "OriginalComicsScene";
                case Playlist.CampaignScene:
                    return "CampaignScene";
                case Playlist.Winning:
                    return "MyWinning";
                case Playlist.Losing:
                    return "MyEmergency";
                case Playlist.Victory:
                    return "DuelVictory";
                case Playlist.Defeat:
                    return "DuelDefeat";
                case Playlist.CardGeneration:
                    return "CardGeneration";
                case Playlist.CardUpgrade:
                    return "CardUpgrade";
                case Playlist.CardUpgradeWaitingLoop:
                    return "CardUpgradeWaitingLoop";
                case Playlist.DeckEditor:
                    return "DeckEditor";
                case Playlist.Shop:
                    return "Shop";
                case Playlist.RandomBoxIntro:
                    return "RandomBoxIntro";
                case Playlist.RandomBoxLoop:
                    return "RandomBoxLoop";
                case Playlist.RandomBoxWaitingLoop:
                    return "RandomBoxWaitingLoop";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Runs after each screen-state switch and does nothing without a registered module. The
        /// first switch sets ambience and music: the listed menu states get the lobby ambience and
        /// a silent change to the main menu playlist, DeckEditor to its own playlist, Worldmap and
        /// CampaignComics start the world map music directly, result screens play PlaylistBuffer
        /// once, and Duel changes nothing. The second switch frees on-demand groups on DeckEditor,
        /// and on-demand groups plus leader voices on Shop, Battle, Guild and MainMenu.
        /// </summary>
        public static void OnStateSwitch(MVStateModule.State state)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            var waitDuration = soundModule.WaitDuration;
            var silentDuration = soundModule.SilentDuration;
            var fadeDuration = soundModule.FadeDuration;

            switch (state)
            {
                case MVStateModule.State.Start:
                case MVStateModule.State.MainMenu:
                case MVStateModule.State.Matching:
                case MVStateModule.State.SpecialMission:
                case MVStateModule.State.Friend:
                case MVStateModule.State.Shop:
                case MVStateModule.State.Roguelike:
                case MVStateModule.State.SpecialMissionIntro:
                case MVStateModule.State.RankStandby:
                case MVStateModule.State.EventMode:
                case MVStateModule.State.Battle:
                case MVStateModule.State.Guild:
                case MVStateModule.State.Operation:
                case MVStateModule.State.Registration:
                case MVStateModule.State.ArenaPreparation:
                case MVStateModule.State.Decompose:
                case MVStateModule.State.CardBook:
                case MVStateModule.State.Infinity:
                    ChangeAmbience("Amb_Lobby");
                    ChangePlaylistSilently(Playlist.MainMenu, waitDuration, silentDuration, fadeDuration);
                    break;
                case MVStateModule.State.DeckEditor:
                    ChangeAmbience("Amb_Lobby");
                    ChangePlaylistSilently(Playlist.DeckEditor, waitDuration, silentDuration, fadeDuration);
                    break;
                case MVStateModule.State.Worldmap:
                case MVStateModule.State.CampaignComics:
                    ChangeAmbience("Amb_Lobby");
                    PlayPlaylistSimple(Playlist.WorldMap);
                    break;
                case MVStateModule.State.DuelResult:
                case MVStateModule.State.RankResult:
                case MVStateModule.State.LabArenaResult:
                    ChangeAmbience("Amb_Lobby");
                    // A buffer of None leaves the current music playing; the buffer is reset
                    // either way so it plays at most once.
                    if (soundModule.PlaylistBuffer != Playlist.None)
                    {
                        PlayPlaylistSimple(soundModule.PlaylistBuffer);
                    }
                    soundModule.PlaylistBuffer = Playlist.None;
                    break;
                case MVStateModule.State.Duel:
                    
                    break;
            }
            switch (state)
            {
                case MVStateModule.State.DeckEditor:
                    soundModule.UnLoadByKeyword(FOR_URGENT);
                    break;
                case MVStateModule.State.Shop:
                case MVStateModule.State.Battle:
                case MVStateModule.State.Guild:
                case MVStateModule.State.MainMenu:
                    soundModule.UnLoadByKeyword(FOR_URGENT);
                    soundModule.UnloadVoices();
                    break;
            }
        }

        /// <summary>
        /// With the module, plays from the start without forcing a restart, so a playlist already
        /// playing keeps going, then cancels the dip cycle and any silent transition and brings
        /// music back to full volume. Without the module, starts the playlist through MasterAudio
        /// only if it exists.
        /// </summary>
        public static void PlayPlaylistSimple(Playlist playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule != null)
            {
                var nextPlaylistName = ConvertPlaylistEnum(playlist);
                soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, false);
                soundModule.KillFadeTimers();
            }
            else
            {
                var nextPlaylistName = ConvertPlaylistEnum(playlist);

                if (nextPlaylistName.IsNullOrEmpty() ||
                    MasterAudio.GrabPlaylist(nextPlaylistName, false) == null)
                    return;

                MasterAudio.StartPlaylist(nextPlaylistName);
            }
        }

        /// <summary>
        /// Same as the enum overload, with the name used as given.
        /// </summary>
        public static void PlayPlaylistSimple(string playlistName)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule != null)
            {
                soundModule.PlayInternal(playlistName, false, false, OverrideLoop.Default, false);
                soundModule.KillFadeTimers();
            }
            else
            {
                if (playlistName.IsNullOrEmpty() ||
                    MasterAudio.GrabPlaylist(playlistName, false) == null)
                    return;

                MasterAudio.StartPlaylist(playlistName);
            }
        }

        /// <summary>
        /// Switches the target playlist to an override crossfade of fadeDuration, starts it and
        /// restores the original mode and time as soon as the start call returns, so the override
        /// is in effect only during that call.
        /// </summary>
        public static void PlayPlaylistWithFadeOverride(Playlist song, float fadeDuration)
        {
            var playlistData = MasterAudio.GrabPlaylist(ConvertPlaylistEnum(song), false);
            if (playlistData == null) return;

            var originalFadeType = playlistData.crossfadeMode;
            var originalFadeDuration = playlistData.crossFadeTime;
            
            playlistData.crossfadeMode = MasterAudio.Playlist.CrossfadeTimeMode.Override;
            playlistData.crossFadeTime = fadeDuration;

            PlayPlaylistSimple(song);

            playlistData.crossfadeMode = originalFadeType;
            playlistData.crossFadeTime = originalFadeDuration;
        }
        
        /// <summary>
        /// Without the module, stops at once. Otherwise fades the controller to 0 over fadeOutTime,
        /// then saves the position so the playlist can resume there, puts controller volume back to
        /// 1 so the next playlist is not silent, and stops.
        /// </summary>
        public static void StopPlaylist(float fadeOutTime = 2f)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null)
            {
                MasterAudio.StopPlaylist();
                return;
            }

            MasterAudio.OnlyPlaylistController.FadeToVolume(0f, fadeOutTime, () =>
            {
                soundModule.SaveLatestPlaylistProgress();
                MasterAudio.OnlyPlaylistController.PlaylistVolume = 1f;
                MasterAudio.StopPlaylist();
            });
        }
        
        /// <summary>
        /// Pauses the playlist and mutes the Ambient bus; UnMuteForVideo reverses both. Sounds on
        /// other buses keep playing.
        /// </summary>
        public static void MuteForVideo()
        {
            MasterAudio.OnlyPlaylistController.PausePlaylist();
            MuteAmbience();
        }

        public static void UnMuteForVideo()
        {
            MasterAudio.OnlyPlaylistController.UnpausePlaylist();
            UnMuteAmbience();
        }

        public static void PauseAllPlaylists()
        {
            MasterAudio.PauseAllPlaylists();
        }
        #endregion Playlist Manipulation

        #region Playlist Play
        /// <summary>
        /// Chooses combat music after cancelling fade timers, so the dip cycle does not act on duel
        /// music. An empty name and an unknown playlist fall back to CombatDefault ("CombatTheme1")
        /// at a random song; "CombatThemeAll" picks one of the themes; a known playlist with a
        /// missing clip falls back to CombatDefault started normally; otherwise the playlist
        /// restarts at a random song. DuelMainPlaylist records the name actually used.
        /// </summary>
        public static void PlayMainDuelPlaylist(string playlistName)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            soundModule.KillFadeTimers();

            if (playlistName.IsNullOrEmpty())
            {
                Debug.LogWarning("Empty playlist name. Falling back to default playlist");

                var nextPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);
                soundModule.PlayInternal(nextPlaylistName, false, true, OverrideLoop.Default, false);
                soundModule.DuelMainPlaylist = (nextPlaylistName);

                return;
            }

            if (playlistName.Equals("CombatThemeAll"))
            {
                PlayAnyMainDuelPlaylist();
                return;
            }

            var playlist = MasterAudio.GrabPlaylist(playlistName, false);
            if (playlist != null)
            {
                var clipTestList = playlist.MusicSettings;
                // A MusicSettings entry with a null clip makes the whole playlist count as
                // unusable.
                var any = clipTestList.Exists(x => x.clip == null);

                //source is null
                if (any)
                {
                    Debug.Log("Playlist fallback");
                    var nextPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);
                    soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, false);
                    soundModule.DuelMainPlaylist = (nextPlaylistName);
                }
                //A playlist is in place. Just use it. Note with PLAY, even if it was already playing, it'll stop and reload. Use ChangePlaylist instead if that's not what you want.
                else
                {
                    soundModule.PlayInternal(playlistName, true, true, OverrideLoop.Default, false);
                    soundModule.DuelMainPlaylist = (playlistName);
                }
            }
            else
            {
                //no playlist at that key. use default
                var nextPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);
                soundModule.PlayInternal(nextPlaylistName, false, true, OverrideLoop.Default, false);
                soundModule.DuelMainPlaylist = (nextPlaylistName);
            }
        }

        public static void PlayAnyMainDuelPlaylist()
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            soundModule.KillFadeTimers();

            // Unity's integer Random.Range excludes the upper bound, so the value is 1 or 2 and
            // the name is "CombatTheme1" or "CombatTheme2".
            var random = Random.Range(1, 3);
            var playlistName = "CombatTheme" + random;
            soundModule.PlayInternal(playlistName, true, true, OverrideLoop.Default, false);
            soundModule.DuelMainPlaylist = (playlistName);
        }

        /// <summary>
        /// Switches playlists during a duel, resuming from that playlist's recorded position when
        /// one exists; DuelMainPlaylist and the fade timers are left as they are.
        /// </summary>
        public static void ChangeDuelPlaylist(Playlist playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            var nextPlaylistName = ConvertPlaylistEnum(playlist);
            soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, true);
        }

        public static void ChangeDuelPlaylist(string playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            soundModule.PlayInternal(playlist, false, false, OverrideLoop.Default, true);
        }

        /// <summary>
        /// Starts a menu playlist, optionally from its recorded position, and restarts the dip
        /// cycle. If music was waiting to dip, that timer is killed and a fresh PlayingTime wait
        /// begins; otherwise any pending return is cancelled, music fades to full over 2 seconds
        /// and the wait begins. ReserveForFadeOut schedules nothing when the playlist source is not
        /// playing.
        /// </summary>
        public static void PlayMenuPlaylist(Playlist playlist, bool playFromLastPoint)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            var nextPlaylistName = ConvertPlaylistEnum(playlist);
            soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, playFromLastPoint);

            // only use for playlist which is not managed by state system in battle field.
            if (playlist == Playlist.DeckEditor  ||
                playlist == Playlist.Shop        ||
                playlist == Playlist.MainMenu    ||
                playlist == Playlist.WorldMap)
            {
                // Only these four are remembered for ReturnToMenuPlaylist; other playlists started
                // here do not change the return target.
                soundModule.MenuMainPlaylist = (playlist);
            }

            // Handle fade related logic.
            if (soundModule.fadeOutTimer != null)
            {
                soundModule.fadeOutTimer.Kill();
                soundModule.ReserveForFadeOut();
            }
            else
            {
                soundModule.fadeInTimer?.Kill();
                soundModule.fadeInTimer = null;
                
                MasterAudio.FadePlaylistToVolume(1f, 2f);
                soundModule.ReserveForFadeOut();
            }
        }

        /// <summary>
        /// Resumes from the recorded position by default.
        /// </summary>
        public static void ReturnToMenuPlaylist(bool playFromLastPoint = true)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null) return;

            PlayMenuPlaylist(soundModule.MenuMainPlaylist, playFromLastPoint);
        }
        #endregion Play

        #region Utillties
        // Start sound source.
        private void PlayInternal(string nextPlaylistName, bool forceRestart, bool playRandom,
            OverrideLoop overrideLoop, bool startFromLastPoint)
        {
            // Starts nextPlaylistName on the single playlist controller unless it is already
            // playing. A restart happens when the current name differs ignoring case, when the
            // controller is not Playing, or when forceRestart is set. For example, with
            // "MainMenuScene" playing, a call for "mainmenuscene" without forceRestart restarts
            // nothing and only updates currentPlaylist. Before a switch the outgoing position is
            // saved for later resuming.
            if (nextPlaylistName.IsNullOrEmpty()) return;

            var nextPlaylist = MasterAudio.GrabPlaylist(nextPlaylistName, false);
            if (nextPlaylist == null)
            {
                Debug.LogWarning($"Cannot find playlist {nextPlaylistName}");
                return;
            }

            bool needToPlay = false;
            var curPlaylistName = MasterAudio.OnlyPlaylistController.PlaylistName;

            needToPlay |= (curPlaylistName.ToLower() != nextPlaylistName.ToLower() ||
                           (MasterAudio.OnlyPlaylistController.PlaylistState !=
                            PlaylistController.PlaylistStates.Playing));
            needToPlay |= forceRestart;

            if (needToPlay)
            {
                // Save latest playlist progress for later playing.
                SaveLatestPlaylistProgress();

                // Start play from last point.
                if (startFromLastPoint)
                {
                    PlaylistRecord record = null;
                    // Records are keyed by the controller's playlist name, so this lookup matches
                    // only when nextPlaylistName has the same case; the song is matched by a
                    // songName equal to the recorded clip name.
                    if (recordForEachPlaylist.TryGetValue(nextPlaylistName, out record))
                    {
                        var matchedClip =
                            nextPlaylist.MusicSettings.Find(x => x.songName.Equals(record.SongName));

                        if (matchedClip != null)
                        {
                            // The saved time applies only to this trigger; the start mode goes
                            // back to Beginning afterwards so later plays of that clip start from
                            // the top.
                            matchedClip.songStartTimeMode = MasterAudio.CustomSongStartTimeMode.SpecificTime;
                            matchedClip.customStartTime = record.LastTimeInSec;

                            MasterAudio.ChangePlaylistByName(nextPlaylistName, false);
                            MasterAudio.TriggerPlaylistClip(matchedClip.songName);

                            matchedClip.songStartTimeMode = MasterAudio.CustomSongStartTimeMode.Beginning;
                            matchedClip.customStartTime = record.LastTimeInSec;
                        }
                        else
                        {
                            MasterAudio.StartPlaylist(nextPlaylistName);
                        }
                    }
                    else
                    {
                        MasterAudio.StartPlaylist(nextPlaylistName);
                    }
                }
                else
                {
                    // Restarting the same playlist stops it first so the start call begins it
                    // again.
                    if (curPlaylistName.ToLower().Equals(nextPlaylistName.ToLower()))
                    {
                        MasterAudio.StopPlaylist();
                    }

                    if (playRandom)
                    {
                        // The playlist is selected without starting it, then a random song is
                        // played.
                        MasterAudio.ChangePlaylistByName(nextPlaylistName, false);
                        MasterAudio.OnlyPlaylistController.PlayRandomSong();
                    }
                    else
                    {
                        MasterAudio.StartPlaylist(nextPlaylistName);
                    }
                }
            }

            // Handle special overriding.
            switch (overrideLoop)
            {
                // Loop and Single override the active source's loop flag after starting; Default,
                // which every call here passes, leaves it alone.
                case OverrideLoop.Loop:
                    MasterAudio.OnlyPlaylistController.ActiveAudioSource.loop = true;
                    break;
                case OverrideLoop.Single:
                    MasterAudio.OnlyPlaylistController.ActiveAudioSource.loop = false;
                    break;
            }

            // Updated even when nothing was restarted.
            currentPlaylist = nextPlaylistName; 
        }

        /// <summary>
        /// Schedules the dip cycle: after PlayingTime seconds music fades to MinVolume over 5
        /// seconds, and SilentTime seconds after that fade begins it fades back to full over 5
        /// seconds and the cycle starts again. With the defaults music plays 40 seconds at full
        /// volume, stays dipped for 60, then returns. Each step first checks that the playlist
        /// source is playing and ends the cycle if not.
        /// </summary>
        private void ReserveForFadeOut()
        {
            if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying) return;
            
            fadeOutTimer = IxmeZa.DOVirtualEx.DelayedCallFix(PlayingTime, () =>
            {
                // Cleared on firing, so from here only fadeInTimer marks the cycle as pending and
                // KillFadeTimers knows the music is dipped.
                fadeOutTimer = null;

                if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying) return;
                MasterAudio.FadePlaylistToVolume(MinVolume, 5f);

                fadeInTimer = IxmeZa.DOVirtualEx.DelayedCallFix(SilentTime, () =>
                {
                    fadeInTimer = null;
                   
                    if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying) return;
                    MasterAudio.FadePlaylistToVolume(1f, 5f);
                    
                    ReserveForFadeOut();
                });
            });
        }
        
        /// <summary>
        /// Stops the dip cycle and any silent transition and returns music to full volume. A
        /// pending dip is just killed; a pending return is killed and the fade up starts at once.
        /// Killing transitionTween leaves the transition flags set, but they are read only while
        /// the tween reference is non-null. Every playlist controller then fades to 1 over 2
        /// seconds.
        /// </summary>
        private void KillFadeTimers()
        {
            if (fadeOutTimer != null)
            {
                fadeOutTimer.Kill();
                fadeOutTimer = null;
            }
            else if (fadeInTimer != null)
            {
                fadeInTimer.Kill();
                fadeInTimer = null;
                
                MasterAudio.FadePlaylistToVolume(1f, 2f);
            }

            // A transition tween that is not currently playing is left alone.
            if (transitionTween != null && transitionTween.IsPlaying())
            {
                transitionTween.Kill();
                transitionTween = null;
            }
            
            MasterAudio.FadeAllPlaylistsToVolume(1f, 2f);
        }
        
        /// <summary>
        /// Stores the current clip's name and the active source's playback time under the
        /// controller's playlist name, replacing any earlier record for it; nothing is stored when
        /// no clip is current.
        /// </summary>
        private void SaveLatestPlaylistProgress()
        {
            var curPlaylist = MasterAudio.OnlyPlaylistController.PlaylistName;
            var curClip = MasterAudio.OnlyPlaylistController.CurrentPlaylistClip;

            if (curClip != null)
            {
                recordForEachPlaylist.AddOrUpdate(curPlaylist, new PlaylistRecord()
                {
                    SongName = curClip.name,
                    LastTimeInSec = MasterAudio.OnlyPlaylistController.ActiveAudioSource.time
                });
            }
        }

        /// <summary>
        /// Moves between menu playlists with a silence in between: waits waitDuration, fades to 0
        /// over fadeInDuration, stays silent for silentDuration, starts transitionTarget from its
        /// last position through PlayMenuPlaylist and fades up over fadeInDuration. With
        /// OnStateSwitch's defaults of 1, 1 and 1.5 seconds, the fade-out begins at 1 second, the
        /// new playlist starts at 3.5 and the transition ends at 5. MenuMainPlaylist changes
        /// immediately.
        /// </summary>
        public static void ChangePlaylistSilently(Playlist nextPlaylist, float waitDuration, float silentDuration, float fadeInDuration)
        {
            var module = GameSystem.FindModule<SoundModule>();
            if (module == null)
            {
                Debug.LogError("Cannot find SoundModule.");
                return;
            }

            var nextPlaylistName = ConvertPlaylistEnum(nextPlaylist);

            module.MenuMainPlaylist = nextPlaylist;

            // While a transition runs, a new request only adjusts it and never starts a second
            // sequence.
            if (module.transitionTween != null)
            {
                // Before the fade-out completes: a request for the playlist still playing cancels
                // the transition and fades volume back up, and any other request only replaces the
                // target.
                if (module.isTransitionWaiting)
                {
                    if (module.currentPlaylist == nextPlaylistName)
                    {
                        module.transitionTween.Kill();
                        module.transitionTween = null;
                        
                        MasterAudio.FadePlaylistToVolume(1f, fadeInDuration);
                    }
                    else
                    {
                        module.transitionTarget = nextPlaylist;
                    }
                    return;
                }
                else if (module.isTransitionSilent)
                {
                    // During the silence, the new target is simply started when the silent phase
                    // ends.
                    module.transitionTarget = nextPlaylist;
                    return;
                }
                else if (module.isTransitionEnd)
                {
                    // Once the new playlist is fading in, the old transition is killed and this
                    // method runs again with the tween cleared, so it either starts a full
                    // transition or, if the target is already current, just resumes it.
                    module.transitionTween.Kill();
                    module.transitionTween = null;
                    
                    ChangePlaylistSilently(nextPlaylist, waitDuration, silentDuration, fadeInDuration);
                    return;
                }
                return;
            }

            // No transition is needed; PlayMenuPlaylist does not restart a playlist already
            // playing but does reset the dip cycle.
            if (module.currentPlaylist == nextPlaylistName)
            {
                PlayMenuPlaylist(nextPlaylist, true);
                return;
            }

            // All three flags start true and each later callback clears one, marking the phase the
            // transition has passed.
            module.isTransitionWaiting = true;
            module.isTransitionSilent = true;
            module.isTransitionEnd = true;
            
            module.transitionTarget = nextPlaylist;
            var sequence = DOTween.Sequence();
            
            sequence.AppendDelayedCallback(waitDuration, () =>
            {
                MasterAudio.FadePlaylistToVolume(0f, fadeInDuration);
            });
            
            sequence.AppendDelayedCallback(fadeInDuration, () =>
            {
                module.isTransitionWaiting = false;
            });
            
            sequence.AppendDelayedCallback(silentDuration, () =>
            {
                PlayMenuPlaylist(module.transitionTarget, true);
                MasterAudio.FadePlaylistToVolume(1f, fadeInDuration);
                module.isTransitionSilent = false;
            });
            
            sequence.AppendDelayedCallback(fadeInDuration, () =>
            {
                module.isTransitionEnd = false;
                module.transitionTween = null;
            });

            // Stored so later calls and KillFadeTimers can find and kill it; the last callback
            // clears it.
            module.transitionTween = sequence;
        }
        #endregion Utillties

        #region UISound Utils
        /// <summary>
        /// Maps a UI event to its sound group, loading the group on demand through PlaySoundGroup;
        /// values not listed play nothing.
        /// </summary>
        public static void PlayUISound(UISound soundType, object speaker = null)
        {
            switch (soundType)
            {
                case UISound.Buy:
                    PlaySoundGroup("UI_Shop_Buy");
                    break;
                case UISound.Cancel:
                    PlaySoundGroup("UI_Btn_Cancel");
                    break;
                case UISound.CheckboxDown:
                    PlaySoundGroup("UI_Btn_Checkbox_Down");
                    break;
                case UISound.CheckboxUp:
                    PlaySoundGroup("UI_Btn_Checkbox_Confirm");
                    break;
                case UISound.Click:
                    PlaySoundGroup("UI_Btn_Hit");
                    break;
                case UISound.Confirm:
                    PlaySoundGroup("UI_Btn_Confirm");
                    break;
                case UISound.Drag:
                    PlaySoundGroup("UI_Btn_Drag");
                    break;
                case UISound.MoneyCount:
                    PlaySoundGroup("UI_Shop_Count");
                    break;
                case UISound.Popup:
                    PlaySoundGroup("UI_Popup_Message");
                    break;
            }
        }
        
        /// <summary>
        /// Uses the same groups as UISound.CheckboxUp and UISound.CheckboxDown.
        /// </summary>
        public static void PlayToggleSound(bool isOn)
        {
            if (isOn)
            {
                PlaySoundGroup("UI_Btn_Checkbox_Confirm");
            }
            else
            {
                PlaySoundGroup("UI_Btn_Checkbox_Down");
            }
        }
        #endregion UISound Utils

        #region Sound by Lane/Tag
        /// <summary>
        /// Objects without a SoundTag are ignored; otherwise the lane comes from the object's world
        /// x position and the tag's Particle and ParticleLoop sounds play on it.
        /// </summary>
        public static void PlayTagSound(GameObject gm)
        {
            var tagg = gm.GetComponent<SoundTag>();

            if (tagg != null)
            {
                MusicLane lane = CalculateLaneByPosition(gm.transform.position);

                tagg.PlaySoundGroup(SoundType.Particle, lane);
                tagg.PlaySoundGroup(SoundType.ParticleLoop, lane);
            }
        }
        
        /// <summary>
        /// x below -1 is Left and above 1 is Right; -1 to 1 inclusive is Center, so x = -1 gives
        /// Center and x = 1.5 gives Right.
        /// </summary>
        public static MusicLane CalculateLaneByPosition(Vector3 position)
        {
            MusicLane lane = MusicLane.Center;
            if (position.x < -1f)
            {
                lane = MusicLane.Left;
            }
            else if (position.x > 1f)
            {
                lane = MusicLane.Right;
            }

            return lane;
        }
        
        /// <summary>
        /// Plays a group positioned by lane and keeps no handle, loading it into UsedUrgently first
        /// when missing. The blend settings are written onto the shared group object, so they stay
        /// in force for later plays of that group from anywhere.
        /// </summary>
        public void PlaySoundByLaneAndForget(string soundGroupName, MusicLane lane = MusicLane.Center, float delay = 0f)
        {
            if (!MasterAudio.SoundGroupExists(soundGroupName))
            {
                LoadSoundGroups(FOR_URGENT, new[] { soundGroupName });
            }

            MasterAudioGroup group = MasterAudio.GrabGroup(soundGroupName, false);
            if (group == null)
            {
                Debug.LogWarning($"Cannot find sound group : {soundGroupName}");
                return;
            }

            if (UseSpatialBlend)
            {
                // Custom blend mode places the lanes at fixed points on the x axis, with Center at
                // the origin.
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceToCustom;
                group.spatialBlend = BlendRatio;

                switch (lane)
                {
                    case MusicLane.Left:
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(-0.5f, 0f, 0f), 1f,
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Right:
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(0.5f, 0f, 0f), 1f,
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Center:
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, Vector3.zero, 1f,
                            delaySoundTime: delay);
                        break;
                }

                return;
            }

            group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceTo3D;
            group.spatialBlend = 1f;

            // AngleToVector already returns a unit vector, so normalizing changes nothing. With
            // SpeakerAngle 30, Right plays at (0.5, 0, 0.866) and Left at its mirror (-0.5, 0,
            // 0.866); with the default 0 both sides play at (0, 0, 1), the same point as Center.
            var anglePos = AngleToVector(SpeakerAngle);
            var dist = anglePos.normalized;
            Vector3 arc = new Vector3(-dist.x, 0f, dist.z);

            switch (lane)
            {
                case MusicLane.Left:
                    MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, arc, 1f, delaySoundTime: delay);
                    break;
                case MusicLane.Right:
                    MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, dist, 1f, delaySoundTime: delay);
                    break;
                case MusicLane.Center:
                    MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(0f, 0f, 1f), 1f,
                        delaySoundTime: delay);
                    break;
            }
        }

        /// <summary>
        /// Same placement rules as PlaySoundByLaneAndForget, but returns MasterAudio's result,
        /// which stays null when the group is missing or the lane is not one of the three handled
        /// values.
        /// </summary>
        public PlaySoundResult PlaySoundByLane(string soundGroupName, MusicLane lane = MusicLane.Center, float delay = 0f)
        {
            if (!MasterAudio.SoundGroupExists(soundGroupName))
            {
                LoadSoundGroups(FOR_URGENT, new[] { soundGroupName });
            }

            MasterAudioGroup group = MasterAudio.GrabGroup(soundGroupName, true);
            if (group == null)
            {
                Debug.LogWarning($"Cannot find sound group : {soundGroupName}");
                return null;
            }

            PlaySoundResult result = null;
            if (UseSpatialBlend)
            {
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceToCustom;
                group.spatialBlend = BlendRatio;

                switch (lane)
                {
                    case MusicLane.Left:
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(-0.5f, 0f, 0f), 1f,
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Right:
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(0.5f, 0f, 0f), 1f,
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Center:
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, Vector3.zero, 1f,
                            delaySoundTime: delay);
                        break;
                }

                return result;
            }

            group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceTo3D;
            group.spatialBlend = 1f;

            var anglePos = AngleToVector(SpeakerAngle);
            var dist = anglePos.normalized;
            Vector3 arc = new Vector3(-dist.x, 0f, dist.z);

            switch (lane)
            {
                case MusicLane.Left:
                    result = MasterAudio.PlaySound3DAtVector3(soundGroupName, arc, 1f, delaySoundTime: delay);
                    break;
                case MusicLane.Right:
                    result = MasterAudio.PlaySound3DAtVector3(soundGroupName, dist, 1f, delaySoundTime: delay);
                    break;
                case MusicLane.Center:
                    result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(0f, 0f, 1f), 1f,
                        delaySoundTime: delay);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts degrees to a unit vector on the horizontal plane measured from +z toward +x: 0
        /// gives (0, 0, 1) and 90 gives (1, 0, 0).
        /// </summary>
        private Vector3 AngleToVector(float angle)
        {
            float rad = Mathf.Deg2Rad * angle;

            return new Vector3(Mathf.Sin(rad), 0f, Mathf.Cos(rad));
        }

        /// <summary>
        /// Change current ambience. Specific active ambience will automatically be reserved for destroying.
        /// </summary>
        public static void ChangeAmbience(string soundGroupName)
        {
            // Check if the given soundgroup is ambient.
            SoundGroupData groupData;
            // The bus check applies only when the name, as given and not lowered, is a repository
            // key; a name not found there skips the check. The group is not loaded on demand here,
            // so a missing group makes the call do nothing.
            if (SoundGroupRepository.TryGetValue(soundGroupName, out groupData))
            {
                if (!groupData.BusName.Equals("Ambient"))
                {
                    Debug.LogWarning("Given SoundGroup is not under Ambient bus");
                    return;
                }
            }

            var newAmb = MasterAudio.GrabGroup(soundGroupName, false);

            if (newAmb == null)
            {
                return;
            }

            // An ambience already sounding is left running and currentAmbience is not changed.
            if (newAmb.ActiveVoices > 0)
            {
                return; // prevent early ambience fadeout
            }

            // Proceed transition operation
            string prevAmb = string.Empty;
            // Without the module there is no record of the previous ambience, so nothing is faded
            // out.
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule != null)
            {
                prevAmb = soundModule.currentAmbience;
                soundModule.currentAmbience = soundGroupName;
            }
            
            CrossFadeAmbience(prevAmb, soundGroupName);
        }

        /// <summary>
        /// Fades the previous ambience to 0 over crossFadeTime, starts the next one, sets its
        /// master volume to 0 right after the play call and fades it up to its OriginalVolume over
        /// the same time, so the two overlap.
        /// </summary>
        private static void CrossFadeAmbience(string previous, string next, float crossFadeTime = 2.0f)
        {
            if (!previous.IsNullOrEmpty() && MasterAudio.SoundGroupExists(previous))
            {
                MasterAudio.FadeSoundGroupToVolume(previous, 0f, crossFadeTime, null, true, true);
            }

            if (!next.IsNullOrEmpty())
            {
                SoundModule.PlaySoundGroup(next);

                var ambData = MasterAudio.GrabGroup(next, false);
                if (ambData != null)
                {
                    ambData.groupMasterVolume = 0;
                    MasterAudio.FadeSoundGroupToVolume(next, ambData.OriginalVolume, crossFadeTime);
                }
            }
        }

        /// <summary>
        /// Stops every sound on the Ambient bus but leaves currentAmbience set, so the next
        /// ChangeAmbience still fades that group and starts the new one.
        /// </summary>
        public static void StopAllAmbience()
        {
            MasterAudio.StopBus("Ambient");
        }
        
        private static void MuteAmbience()
        {
            MasterAudio.MuteBus("Ambient");
        }

        private static void UnMuteAmbience()
        {
            MasterAudio.UnmuteBus("Ambient");
        }
        #endregion Sound Utils

        #region Handler
        /// <summary>
        /// Each screen state plays its music once the switch to it is complete.
        /// </summary>
        [Handler]
        private void OnHandle(MVStateModule.StateSwitchComplete msg)
        {
            // OnStateSwitch is static and looks the module up again itself.
            OnStateSwitch(msg.State);
        }

        /// <summary>
        /// Plays the group named under the "SoundGroup" key of the message dictionary, loading it
        /// on demand; messages without that key are ignored.
        /// </summary>
        [Handler("PlaySoundGroup")]
        private void TimelineHandler(OnGraphStartMessage msg)
        {
            string soundGroup;
            if (msg.Dictionary.TryGetValue("SoundGroup", out soundGroup))
            {
                PlaySoundGroup(soundGroup);
            }
        }

        /// <summary>
        /// Timeline playlists start through MasterAudio directly, bypassing PlayInternal, so no
        /// position is saved, currentPlaylist is not updated and fade timers keep running. Other
        /// sound types play the named group with the message's delay, loading it on demand.
        /// </summary>
        [Handler("PlayTimelineSound")]
        private void TimelineSoundHandler(OnSoundPlayableMessage msg)
        {
            if (msg.SType == SoundType.TimelinePlaylist)
            {
                if (MasterAudio.GrabPlaylist(msg.SoundGroupName, false) == null)
                    return;

                MasterAudio.StartPlaylist(msg.SoundGroupName);
            }
            else
            {
                PlaySoundGroup(msg.SoundGroupName, 1f, delaySoundTime: msg.Delay);
            }
        }
        #endregion Handler

        #region Settings
        /// <summary>
        /// Only a stored 1 counts as enabled here; -1 and 0 read as off and a missing key reads as
        /// on, while OnRegistered treats a stored 0 voice value as on.
        /// </summary>
        public static bool GetVoiceEnabled()
        {
            return PlayerPrefs.GetInt(VOICE_ENABLED, 1) == 1 ? true : false;
        }
        
        public static bool GetPlaylistEnabled()
        {
            return PlayerPrefs.GetInt(PLAYLIST_ENABLED, 1) == 1 ? true : false;
        }
        
        public static bool GetSfxEnabled()
        {
            return PlayerPrefs.GetInt(SFX_ENABLED, 1) == 1 ? true : false;
        }
        
        /// <summary>
        /// Mutes or unmutes the Voice bus and saves 1 or -1; when the bus cannot be found nothing
        /// is saved and the earlier value stays.
        /// </summary>
        public static void ToggleVoice(bool isOn)
        {
            var voiceBus = MasterAudio.GrabBusByName("Voice");
            if (voiceBus == null)
            {
                Debug.LogError("Could not find Voice bus");
                return;
            }

            if (isOn)
            {
                MasterAudio.UnmuteBus(voiceBus.busName);
            }
            else
            {
                MasterAudio.MuteBus(voiceBus.busName);
            }

            int val = isOn ? 1 : -1;

            PlayerPrefs.SetInt(VOICE_ENABLED, val);
            PlayerPrefs.Save();
            Debug.Log($"Voice settings saved as {isOn}");
        }

        public static void TogglePlaylist(bool isOn)
        {
            if (isOn)
            {
                MasterAudio.PlaylistsMuted = false;
            }
            else
            {
                MasterAudio.PlaylistsMuted = true;
            }

            // The saved value is read back from MasterAudio.PlaylistsMuted after it has been set.
            int val = MasterAudio.PlaylistsMuted ? -1 : 1;

            PlayerPrefs.SetInt(PLAYLIST_ENABLED, val);
            PlayerPrefs.Save();
            Debug.Log($"Playlist settings saved as {isOn}");
        }

        /// <summary>
        /// Mutes or unmutes every bus except Voice, the Ambient bus included, and saves the choice;
        /// when there is no bus list nothing is saved.
        /// </summary>
        public static void ToggleSfxSounds(bool isOn)
        {
            var buses = MasterAudio.GroupBuses;
            if (buses == null)
            {
                Debug.LogError("Could not find Sfx buses");
                return;
            }

            foreach (var bus in buses)
            {
                if (bus.busName.Equals("Voice")) continue;
                
                if (isOn)
                {
                    MasterAudio.UnmuteBus(bus.busName);
                }
                else
                {
                    MasterAudio.MuteBus(bus.busName);
                }
            }

            int val = isOn ? 1 : -1;

            PlayerPrefs.SetInt(SFX_ENABLED, val);
            PlayerPrefs.Save();
            Debug.Log($"Sfx settings saved as {isOn}");
        }
        #endregion Settings

    }
}

#endregion
