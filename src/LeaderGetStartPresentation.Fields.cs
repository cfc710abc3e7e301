using UnityEngine;
using ZenviRen.Presentation;

public partial class LeaderGetStartPresentation
{
    /// <summary>
    /// True from Setup until StartPresentation.
    /// </summary>
    private bool isSetup;

    private Camera cam;
    private PlayableDirectorHelper directorHelper;
}
