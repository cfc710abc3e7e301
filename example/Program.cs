// The start: does Unity's part and no more. It lays out StartScene as the player loads it and runs
// the player loop until the program quits or the frame count is reached.
using System;
using DarkTonic.MasterAudio;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const int DefaultFrames = 300;

    public static void Main(string[] args)
    {
        int frames = DefaultFrames;
        if (args.Length > 0 && (!int.TryParse(args[0], out frames) || frames < 0))
        {
            Console.Error.WriteLine("usage: dotnet run --project example [frames]");
            Environment.Exit(2);
        }

        EngineHost.Reset();
        LoadStartScene();
        int ran = EngineHost.Run(frames);
        Console.WriteLine("Ran " + ran + " frames" + (EngineHost.HasQuit ? "; the program quit." : "."));
    }

    /// <summary>
    /// Registers StartScene's layout with the engine and loads it as the first scene: a root holding
    /// the "StartSceneCanvas" (Contents/Background/Image with its Image) and the splash loader, and
    /// the sound manager with its playlist controller. A later load of "StartScene" lays it out again.
    /// </summary>
    public static void LoadStartScene()
    {
        EngineHost.RegisterScene("StartScene", LayOutStartScene);
        EngineHost.LoadScene("StartScene");
    }

    static void LayOutStartScene()
    {
        // The root stays inactive while the scene is built, so every object exists before the
        // first Awake, as when the player loads a scene.
        var root = new GameObject("StartScene");
        root.SetActive(false);

        GameObject canvas = Child(root, "StartSceneCanvas", typeof(RectTransform), typeof(Canvas));
        GameObject contents = Child(canvas, "Contents", typeof(RectTransform));
        GameObject background = Child(contents, "Background", typeof(RectTransform));
        Child(background, "Image", typeof(RectTransform), typeof(Image));
        Child(root, "SplashLoader", typeof(SplashLoader));

        root.SetActive(true);
        LayOutSoundManager();
    }

    // The sound manager and the playlist controller are roots of their own, which the sound modules
    // keep across scene loads. The playlists are the ones SoundModule names; their clips are blank.
    static void LayOutSoundManager()
    {
        if (MasterAudio.Instance != null)
            return;
        var manager = new GameObject("MasterAudio");
        manager.SetActive(false);
        var masterAudio = manager.AddComponent<MasterAudio>();
        manager.AddComponent<SoundInspector>();
        foreach (string bus in new[] { "Voice", "Ambient", "MenuUI" })
            masterAudio.groupBuses.Add(new GroupBus { busName = bus });
        foreach (string name in new[] { "MainMenuScene", "DeckEditor", "WorldMapScene", "CombatTheme1", "Shop", "CombatTheme2",
                     "OriginalComicsScene", "CampaignScene", "MyWinning", "MyEmergency", "DuelVictory", "DuelDefeat", "CardGeneration",
                     "CardUpgrade", "CardUpgradeWaitingLoop", "RandomBoxIntro", "RandomBoxLoop", "RandomBoxWaitingLoop" })
        {
            var playlist = new MasterAudio.Playlist { playlistName = name };
            playlist.MusicSettings.Add(new MusicSetting { songName = name + "1", clip = Resources.Load<AudioClip>("Sounds/Music/" + name + "1") });
            masterAudio.musicPlaylists.Add(playlist);
        }
        manager.SetActive(true);
        new GameObject("PlaylistController").AddComponent<MAPlaylistAssistant>();
    }

    // The object is placed under its parent before its components are added, so they wake with
    // the scene.
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }
}
