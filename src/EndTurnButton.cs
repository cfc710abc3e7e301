/*
 * Controls an end-turn button and its timer display. Setting Interactable to a new value switches
 * the Button, clears and hides the timer, plays the controller's Show or Hide state and, when
 * turning on only, a sound group. OnEnable resets the timer the same way and caches the button's
 * StatusSelector for SetButtonEmphasis, and SetInputBlock toggles the RaycastTarget on this
 * object.
 */
using ZenviRen.DeckEditor;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

public partial class EndTurnButton : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public Button Button
    {
        get
        {
            return button;
        }
    }

    public bool Interactable
    {
        get
        {
            return interactable;
        }
        set
        {
            // Returning on an unchanged value keeps the timer reset, the Show or Hide animation
            // and the alarm sound from repeating when callers set the same state again.
            if (value == interactable)
            {
                return;
            }

            interactable = value;

            button.interactable = value;
            ZenviRen.Localization.FontManager.CheckDefaultFont(timerText).text = string.Empty;
            timerAnimator.enabled = false;
            timerAnimator.SetActive(false);	// 타이머 숨기기

            controllerAniamtor.Play(value == false ? "Hide" : "Show");

            if (interactable)
            {
                SoundModule.PlaySoundGroup("Bf_Stage_AllOutAttack_alarm");
            }
        }
    }

    void OnEnable()
    {
        ZenviRen.Localization.FontManager.CheckDefaultFont(timerText).text = string.Empty;
        timerAnimator.enabled = false;
        timerAnimator.SetActive(false); // 타이머 숨기기

        // Cached here for SetButtonEmphasis, so emphasis can only be set after the object has been
        // enabled once.
        buttonStatusSelector = button.GetComponent<StatusSelector>();
    }

    public void SetButtonEmphasis(bool emphasis)
    {
        // Emphasis is forced off whenever the button is not interactable, even when true is
        // requested.
        string status = emphasis && Interactable ? "EmphasisEffect_On" : "EmphasisEffect_Off";

        buttonStatusSelector.Set(status);
    }

    public void SetInputBlock(bool enable)
    {
        var block = gameObject.GetComponent<RaycastTarget>();
        block.enabled = enable;
    }
}
