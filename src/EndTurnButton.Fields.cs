/*
 * Holds the end-turn button's UI references, timer text and animators, and its interactable state.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;

public partial class EndTurnButton
{
    [SerializeField] Button button;
    [SerializeField] Text timerText;
    [SerializeField] Animator timerAnimator;
    [SerializeField] Animator controllerAniamtor;

    bool interactable;
    StatusSelector buttonStatusSelector;
}
