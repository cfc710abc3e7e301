using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using ZenviRen;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using static Program.Tests.TestHost;

namespace Program.Tests.Sound
{
    /// <summary>
    /// The sound manager of the start scene lives for the whole run, and on each
    /// state switch SoundModule starts the state's playlist on it.
    /// </summary>
    public class SoundTests : IDisposable
    {
        List<string> songsChanged = new List<string>();
        List<MVStateModule.StateSwitchComplete> completed = new List<MVStateModule.StateSwitchComplete>();

        public SoundTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        // A sound group on the start scene's sound manager, for the timeline's message clip.
        static void AddSoundGroup()
        {
            var group = new GameObject("Sfx_Hit").AddComponent<MasterAudioGroup>();
            group.transform.SetParent(MasterAudio.Instance.transform, false);
            new GameObject("Sfx_Hit1").AddComponent<SoundGroupVariation>().transform.SetParent(group.transform, false);
        }

        static void StartProgram()
        {
            TestHost.LoadStartScene();
            RunUntil(() => GameSystem.IsInitialized);
        }

        [Fact]
        public void EachStatePlaysItsPlaylist()
        {
            StartProgram();
            GameSystem.Dispatcher.RegisterHandler<MAPlaylistAssistant.SongChanged>(m => songsChanged.Add(m.NewSongName));
            GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m));
            var states = GameSystem.FindModule<MVStateModule>();
            RunUntil(() => states.CurrentState == MVStateModule.State.Start && completed.Count == 1);

            var controller = MasterAudio.OnlyPlaylistController;
            Assert.Equal("MainMenuScene", controller.PlaylistName);
            Assert.Equal(PlaylistController.PlaylistStates.Playing, controller.PlaylistState);
            // The deck editor shows the user's cards: it is reached once logged in.
            RunUntil(() => completed.Count == 2);
            Assert.Equal(MVStateModule.State.MainMenu, states.CurrentState);
            Assert.Equal("MainMenuScene", controller.PlaylistName);

            // The deck editor's music comes in after the menu's has faded out.
            new MVStateModule.SwitchToState(MVStateModule.State.DeckEditor).Dispatch();
            RunUntil(() => completed.Count == 3);
            Assert.Equal("MainMenuScene", controller.PlaylistName);
            RunUntil(() => controller.PlaylistName == "DeckEditor");
            Assert.Equal(PlaylistController.PlaylistStates.Playing, controller.PlaylistState);
            Assert.Equal("DeckEditor1", controller.CurrentPlaylistClip.name);
            Assert.Equal("DeckEditor1", songsChanged[songsChanged.Count - 1]);
            RunUntil(() => controller.PlaylistVolume == 1f);

            // The world map's starts at once.
            new MVStateModule.SwitchToWorldmap().Dispatch();
            RunUntil(() => completed.Count == 4);
            Assert.Equal("WorldMapScene", controller.PlaylistName);
            Assert.Equal(PlaylistController.PlaylistStates.Playing, controller.PlaylistState);
        }

        /// <summary>
        /// The start loads the sound groups' table (SoundModule.Init, once the bundles are
        /// settled): a button's click finds its group there, made from the group's prefab (its
        /// one variation laid out), and plays it.
        /// </summary>
        [Fact]
        public void AButtonsClickFindsAndPlaysItsSoundGroup()
        {
            using (var host = new TestHost())
            {
                var prefab = Resources.Load<GameObject>("sounds/prefabs/dynamic/common/ui_btn_hit");
                new GameObject("ui_btn_hit1").AddComponent<DynamicGroupVariation>().transform.SetParent(prefab.transform, false);
                Assert.False(MasterAudio.SoundGroupExists("UI_Btn_Hit"));
                GameObject.Find("HomeMenuMap").GetComponent<ZenviRen.UI.HomeMenu.HomeMenuMap>().Button_Collection.onClick.Invoke();
                Assert.True(MasterAudio.IsSoundGroupPlaying("UI_Btn_Hit"));
            }
        }

        /// <summary>
        /// A timeline's message clip named "PlaySoundGroup" plays its sound group on the first
        /// frame it runs, once, until the timeline's helper is reset.
        /// </summary>
        [Fact]
        public void TimelineMessageClipPlaysItsSoundGroupOncePerRun()
        {
            StartProgram();
            AddSoundGroup();
            var owner = new GameObject("Cutscene");
            owner.AddComponent<PlayableDirector>().playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
            var clip = ScriptableObject.CreateInstance<PlayableMessageClip>();
            clip.template.EventName = "PlaySoundGroup";
            clip.template.Dictionary = new SerializableDictionary
            {
                ContainerList = new[] { new SerializableDictionary.Container { Key = "SoundGroup", Value = "Sfx_Hit" } }
            };
            var graph = PlayableGraph.Create();
            ScriptPlayableOutput.Create(graph, "Messages").SetSourcePlayable(clip.CreatePlayable(graph, owner));

            graph.Evaluate(0.1f);
            Assert.True(MasterAudio.IsSoundGroupPlaying("Sfx_Hit"));

            MasterAudio.StopAllOfSound("Sfx_Hit");
            graph.Evaluate(0.1f);
            Assert.False(MasterAudio.IsSoundGroupPlaying("Sfx_Hit"));

            owner.GetComponent<PlayableDirectorHelper>().Reset();
            graph.Evaluate(0.1f);
            Assert.True(MasterAudio.IsSoundGroupPlaying("Sfx_Hit"));
        }
    }
}
