using System;
using ZenviRen.Presentation;

/// <summary>
/// A state's scene is loaded behind the transition overlay.
/// </summary>
public partial class MVStateModule
{
    partial void TransitScene(string sceneName, Action onLoadComplete, Action onTransitComplete, bool manualWait, ref bool handled)
    {
        handled = new SceneTransition.TransitSceneMessage
        {
            NextSceneName = sceneName,
            OnLoadComplete = onLoadComplete,
            OnTransitComplete = onTransitComplete,
            ManualWait = manualWait,
        }.Dispatch();
    }
}
