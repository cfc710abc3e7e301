/*
 * Shows a popup for choosing a special-mission difficulty, opened and closed by the nested Show
 * and Hide messages. Show opens it, stores the current difficulty, sets the unlock state, hides
 * the very-hard toggles when that feature is off, syncs each toggle to the current difficulty and
 * refreshes the per-difficulty reward marks. Each toggle handler compares its own difficulty with
 * the stored one. Choosing a different difficulty dispatches ChangeDifficulty, records the same
 * action in the history and closes the popup, while switching off the current one only closes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.Sound;
using ZenviRen.ReddotIndicator;

public class StageDifficultyPopup : BasePopup
{
    #region Scene Object

    [SceneObject("./Background")]
    BackgroundTrigger bgTrigger;

    /// <summary>
    /// Shows one of the Unlock...Mode states chosen from Show.UnlockMode.
    /// </summary>
    [SceneObject("./DifficultySelect")]
    StatusSelector DifficultySelect;

    /// <summary>
    /// Each toggle shares its scene object with a selector: the toggle chooses the difficulty and
    /// the selector shows that difficulty's reward mark.
    /// </summary>
    [SceneObject("./DifficultyNormal")]
    Toggle NormalButton;
    [SceneObject("./DifficultyNormal")]
    StatusSelector NormalSelector;

    [SceneObject("./DifficultyHard")]
    Toggle HardButton;
    [SceneObject("./DifficultyHard")]
    StatusSelector HardSelector;

    /// <summary>
    /// Disabled variants are handled the same way as the enabled toggles for their difficulty, and
    /// Initialize gives them the same on state.
    /// </summary>
    [SceneObject("./DifficultyHard_Disabled")]
    Toggle HardButton_Disabled;

    [SceneObject("./DifficultyVeryHard")]
    Toggle VeryHardButton;
    [SceneObject("./DifficultyVeryHard")]
    StatusSelector VeryHardSelector;

    [SceneObject("./DifficultyVeryHard_Disabled")]
    Toggle VeryHardButton_Disabled;

    #endregion

    protected override void Awake()
    {
        base.Awake();

        bgTrigger.AddListener(Close);
        bgTrigger.AddListener(() => SoundModule.PlayUISound(UISound.Cancel, null));
        NormalButton.onValueChanged.AddListener(NormalButton_Value_Changed);
        HardButton.onValueChanged.AddListener(HardButton_Value_Changed);
        HardButton_Disabled.onValueChanged.AddListener(HardButton_Disabled_Value_Changed);
        VeryHardButton.onValueChanged.AddListener(VeryHardButton_Value_Changed);
        VeryHardButton_Disabled.onValueChanged.AddListener(VeryHardButton_Disabled_Value_Changed);

        // Starts hidden; only the Show handler opens it.
        gameObject.SetActive(false);
    }

    [Handler]
    void OnHandler(Show msg)
    {
        Open();
        Initialize(msg);
    }

    [Handler]
    void OnHandler(Hide msg)
    {
        Close();
    }

    void Initialize(Show msg)
    {
        // Stored before any toggle is set, because setting isOn below can fire the value-changed
        // handlers. With difficulty already current they neither dispatch nor close: for Hard,
        // HardButton turning on fails difficulty != Hard and NormalButton turning off fails
        // difficulty == Normal.
        difficulty = msg.Difficulty;
        // Builds the state name from the enum, e.g. UnlockMode Hard gives "UnlockHardMode".
        DifficultySelect.Set($"Unlock{msg.UnlockMode}Mode");
        // Any option other than Enable hides both very-hard toggles; this method does not show
        // them again when the feature is enabled.
        if (FeatureMatrix.Get("SpecialMissionVeryHard") != FeatureOption.Enable)
        {
            VeryHardButton.SetActive(false);
            VeryHardButton_Disabled.SetActive(false);
        }
        // Only the toggles matching the stored difficulty end up on, and each disabled variant
        // mirrors its enabled toggle.
        NormalButton.isOn = difficulty == StageDifficulty.Normal;
        HardButton.isOn = difficulty == StageDifficulty.Hard;
        HardButton_Disabled.isOn = difficulty == StageDifficulty.Hard;
        VeryHardButton.isOn = difficulty == StageDifficulty.VeryHard;
        VeryHardButton_Disabled.isOn = difficulty == StageDifficulty.VeryHard;
        UpdateReddot();
    }

    /// <summary>
    /// Asks CollectionModule once per difficulty whether a special-mission reward is still
    /// unclaimed and sets that selector to the new-mark on or off state; the very-hard mark is set
    /// even when its toggles are hidden.
    /// </summary>
    void UpdateReddot()
    {
        var collectionModule = GameSystem.FindModule<CollectionModule>();
        var hasReward_Normal = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.Normal);
        var hasReward_Hard = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.Hard);
        var hasReward_VeryHard = collectionModule.HasNotReceivedSpecialMissionReward(StageDifficulty.VeryHard);
        NormalSelector.Set(hasReward_Normal ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        HardSelector.Set(hasReward_Hard ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        VeryHardSelector.Set(hasReward_VeryHard ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
    }

    /// <summary>
    /// Turning on a different difficulty applies the change at once and also registers the same
    /// lambda under "SelectMode" through AddHistory, so the history holds an action that
    /// re-dispatches this exact ChangeDifficulty.
    /// </summary>
    void NormalButton_Value_Changed(bool isOn)
    {
        if (isOn && difficulty != StageDifficulty.Normal)
        {
            Action normalToggle = () => new ZenviRen.SpecialMissionMessage.ChangeDifficulty() { Difficulty = StageDifficulty.Normal }.Dispatch(null);
            normalToggle();
            new MVStateModule.AddHistory() { Name = "SelectMode", Action = normalToggle }.Dispatch(null);
            SoundModule.PlayUISound(UISound.Click, NormalButton);
            Close();
        }
        else if (isOn == false && difficulty == StageDifficulty.Normal)
        {
            // Switching off the toggle of the current difficulty closes the popup without
            // dispatching anything; off events for other difficulties are ignored.
            SoundModule.PlayUISound(UISound.Click, HardButton);
            Close();
        }
    }

    void HardButton_Value_Changed(bool isOn)
    {
        if (isOn && difficulty != StageDifficulty.Hard)
        {
            Action hardToggle = () => new ZenviRen.SpecialMissionMessage.ChangeDifficulty() { Difficulty = StageDifficulty.Hard }.Dispatch(null);
            hardToggle();
            new MVStateModule.AddHistory() { Name = "SelectMode", Action = hardToggle }.Dispatch(null);
            SoundModule.PlayUISound(UISound.Click, HardButton);
            Close();
        }
        else if (isOn == false && difficulty == StageDifficulty.Hard)
        {
            SoundModule.PlayUISound(UISound.Click, HardButton);
            Close();
        }
    }

    /// <summary>
    /// Runs the same logic as the HardButton handler, including HardButton as the sound source, so
    /// both hard variants behave alike.
    /// </summary>
    void HardButton_Disabled_Value_Changed(bool isOn)
    {
        if (isOn && difficulty != StageDifficulty.Hard)
        {
            Action hardToggle = () => new ZenviRen.SpecialMissionMessage.ChangeDifficulty() { Difficulty = StageDifficulty.Hard }.Dispatch(null);
            hardToggle();
            new MVStateModule.AddHistory() { Name = "SelectMode", Action = hardToggle }.Dispatch(null);
            SoundModule.PlayUISound(UISound.Click, HardButton);
            Close();
        }
        else if (isOn == false && difficulty == StageDifficulty.Hard)
        {
            SoundModule.PlayUISound(UISound.Click, HardButton);
            Close();
        }
    }

    void VeryHardButton_Value_Changed(bool isOn)
    {
        if (isOn && difficulty != StageDifficulty.VeryHard)
        {
            Action veryHardToggle = () => new ZenviRen.SpecialMissionMessage.ChangeDifficulty() { Difficulty = StageDifficulty.VeryHard }.Dispatch(null);
            veryHardToggle();
            new MVStateModule.AddHistory() { Name = "SelectMode", Action = veryHardToggle }.Dispatch(null);
            SoundModule.PlayUISound(UISound.Click, VeryHardButton);
            Close();
        }
        else if (isOn == false && difficulty == StageDifficulty.VeryHard)
        {
            SoundModule.PlayUISound(UISound.Click, VeryHardButton);
            Close();
        }
    }

    void VeryHardButton_Disabled_Value_Changed(bool isOn)
    {
        if (isOn && difficulty != StageDifficulty.VeryHard)
        {
            Action veryHardToggle = () => new ZenviRen.SpecialMissionMessage.ChangeDifficulty() { Difficulty = StageDifficulty.VeryHard }.Dispatch(null);
            veryHardToggle();
            new MVStateModule.AddHistory() { Name = "SelectMode", Action = veryHardToggle }.Dispatch(null);
            SoundModule.PlayUISound(UISound.Click, VeryHardButton);
            Close();
        }
        else if (isOn == false && difficulty == StageDifficulty.VeryHard)
        {
            SoundModule.PlayUISound(UISound.Click, VeryHardButton);
            Close();
        }
    }

    /// <summary>
    /// Difficulty is the one in effect when the popup opens; UnlockMode only selects the
    /// DifficultySelect state.
    /// </summary>
    public class Show : MessageBase
    {
        public StageDifficulty Difficulty;
        public StageDifficulty UnlockMode;
    }

    public class Hide : MessageBase
    {
    }

    /// <summary>
    /// Set only by Initialize; the handlers compare against it without changing it, since every
    /// change closes the popup.
    /// </summary>
    StageDifficulty difficulty;
}
