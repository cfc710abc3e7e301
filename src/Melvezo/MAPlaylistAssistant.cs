/*
 * Turns song-changed and song-ended events from the playlist controller on the same object into
 * framework messages dispatched with no filter. It subscribes in Awake and unsubscribes in
 * OnDestroy.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Melvezo
{
[AddComponentMenu("SUF/MasterAudio/MaPlaylistAssistant")]
[RequireComponent(typeof(PlaylistController))]
public partial class MAPlaylistAssistant : MonoBehaviour
{
    //==========================================================
    //   Nested classes
    //==========================================================
    public class SongChanged : MessageBase { public string NewSongName { get; set; } public PlaylistController ListController; }
    public class SongEnded : MessageBase { public string SongName { get; set; } public PlaylistController ListController; }

    //==========================================================
    //   static field
    //==========================================================
    static SongChanged changedMsg = new SongChanged();
    static SongEnded endedMsg = new SongEnded();

    //==========================================================
    //   Native Message Method
    //==========================================================
    void Awake()
    {
        // RequireComponent keeps a controller on this object, so the subscriptions below have a
        // target.
        listController = GetComponent<PlaylistController>();
        listController.SongChanged += ListController_SongChanged;
        listController.SongEnded += ListController_SongEnded;
    }

    void OnDestroy()
    {
        listController.SongEnded -= ListController_SongEnded;
        listController.SongChanged -= ListController_SongChanged;
    }

    //==========================================================
    //   Event Handler
    //==========================================================
    void ListController_SongChanged(string newSongName)
    {
        changedMsg.NewSongName = newSongName;
        changedMsg.ListController = listController;
        changedMsg.Dispatch(null);
    }

    void ListController_SongEnded(string songName)
    {
        endedMsg.SongName = songName;
        endedMsg.ListController = listController;
        endedMsg.Dispatch(null);
    }
}
} // namespace Melvezo
