using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;

public partial class LeaderGetEndPresentation
{
    /// <summary>
    /// True from Setup until StartPresentation; the leader shown is targetLeaderName.
    /// </summary>
    private bool isSetup;
    private string targetLeaderName;

    // Parts of the scene found by name in Init (and Setup for the proceed text).
    private Camera cam;
    private PlayableDirectorHelper directorHelper;
    private Button inputGo;
    private GameObject infoRoot;
    private GameObject infoOverlay;
    private GameObject leaderImageGo;
    private GameObject leaderAnchorGo;
    private GameObject leaderRearEffectLayer;
    private Button leaderSelectButton;
    private Text touchToProceedText;

    /// <summary>
    /// The anchor's unshifted height, restored by Reset before the screen-ratio offset.
    /// </summary>
    private float anchorDefaultY;

    /// <summary>
    /// Effects spawned by the last run, destroyed by the next Reset.
    /// </summary>
    private readonly List<GameObject> tempEffects = new List<GameObject>();

    private Tween endCountDown;
    private Tween proceedTextTween;
}
