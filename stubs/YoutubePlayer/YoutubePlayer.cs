// Stand-in for the YoutubePlayer asset's player component: a device with no network or decoder; it
// hands the video's address to its VideoPlayer, reports the start, and the empty video ends at once.
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;

public class YoutubePlayer : MonoBehaviour
{
    public string youtubeUrl;
    public VideoPlayer videoPlayer;
    public GameObject videoControllerCanvas;
    public Camera mainCamera;

    public UnityEvent OnVideoStarted = new UnityEvent();
    public UnityEvent OnVideoFinished = new UnityEvent();
    public UnityEvent OnYoutubeUrlAreNotReady = new UnityEvent();
    public UnityEvent OnYoutubeError = new UnityEvent();

    Coroutine playing;

    /// <summary>
    /// Plays youtubeUrl; nothing without one. Called by the engine on the first frame too.
    /// </summary>
    public void Start()
    {
        if (string.IsNullOrEmpty(youtubeUrl))
            return;
        if (videoPlayer == null)
            videoPlayer = gameObject.AddComponent<VideoPlayer>();
        if (playing != null)
            StopCoroutine(playing);
        playing = StartCoroutine(Playing());
    }

    public void RetryPlayYoutubeVideo()
    {
        Start();
    }

    public void Stop()
    {
        if (playing != null)
        {
            StopCoroutine(playing);
            playing = null;
        }
        if (videoPlayer != null)
            videoPlayer.Stop();
    }

    IEnumerator Playing()
    {
        videoPlayer.url = youtubeUrl;
        videoPlayer.Play();
        OnVideoStarted.Invoke();
        // The stand-in's video has no frames: it ends on the next frame.
        yield return null;
        videoPlayer.Stop();
        playing = null;
        OnVideoFinished.Invoke();
    }
}
