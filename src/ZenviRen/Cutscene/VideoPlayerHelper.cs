using System;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Plays the video of its VideoPlayer. A video from a URL is streamed into the cache folder,
    /// which needs requiredBytes of free space; without it WhenNotEnoughSpace is raised and the
    /// video is not played.
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class VideoPlayerHelper : MonoBehaviour
    {
        [SerializeField] protected long requiredBytes;

        protected VideoPlayer videoPlayer;

        public event Action WhenNotEnoughSpace;

        protected void AwakeInternal()
        {
            videoPlayer = GetComponent<VideoPlayer>();
            if (videoPlayer.source == VideoSource.Url && !HasEnoughSpace())
            {
                videoPlayer.playOnAwake = false;
                if (WhenNotEnoughSpace != null)
                    WhenNotEnoughSpace();
            }
        }

        bool HasEnoughSpace()
        {
            try
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.temporaryCachePath)));
                return drive.AvailableFreeSpace >= requiredBytes;
            }
            catch (Exception e)
            {
                Debug.LogWarning("VideoPlayerHelper: " + e.Message);
                return true;
            }
        }
    }
}
