/*
 * Serializable holder for two float settings: wave interval 0.1, idle time 2.
 */
using System;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    [Serializable]
    public class DownloadPresentationLayerParameter
    {
        public float WaveInterval = 0.1f;
        public float IdleTime = 2f;
    }
}
