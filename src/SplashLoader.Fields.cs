using UnityEngine;

public partial class SplashLoader
{
    /// <summary>
    /// Frames counted by Update, from 0.
    /// </summary>
    int frameNum;
    GameObject startSceneCanvas;
}
