/*
 * Defines a meter with a value and range, and an abstract Meter that turns every change into an
 * OnApply call with an optionally eased display value. Setters funnel into Apply, which cancels
 * any running animation and either applies the value at once or starts a chore that waits
 * easingDelay and then interpolates toward the new value over easingInterval. Subclasses read
 * ApplyValue inside OnApply, which is that display value, floored to the step when stepping is on.
 * Nothing is applied while the component is inactive; OnEnable reapplies the current value without
 * animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
  /// <summary>
  /// Shared surface of Meter and MeterGroup, so callers can drive either.
  /// </summary>
  public abstract class MeterBase : UIBehaviour
  {
    public abstract float Value { get; set; }
    public abstract float ValueMin { get; set; }
    public abstract float ValueMax { get; set; }
    public abstract float ValueStep { get; set; }

    public abstract void SetValueAndRange(float value_, float valueMin_, float valueMax_);
  }

  [ExecuteInEditMode]
  public abstract class Meter : MeterBase
  {
    /// <summary>
    /// Hidden because the Odin-shown properties below edit them, so inspector edits go through the
    /// setters and reapply.
    /// </summary>
    [SerializeField, HideInInspector] private float value;
    [SerializeField, HideInInspector] private float valueMin;
    [SerializeField, HideInInspector] private float valueMax;
    [SerializeField, HideInInspector] private bool useValueStep;
    [SerializeField, HideInInspector] private float valueStep;

    [SerializeField, HideInInspector] private bool useEasing = true;
    [SerializeField, HideInInspector] private Easing.Equation easingType = Easing.Equation.QuadEaseInOut;
    [SerializeField, HideInInspector] private ClockType easingClockType = ClockType.UnityFrameTime;
    [SerializeField, HideInInspector] private float easingDelay;
    /// <summary>
    /// Length of the eased transition that follows easingDelay.
    /// </summary>
    [SerializeField, HideInInspector] private float easingInterval = 0.2f;

    /// <summary>
    /// Running animation, cleaned up before every new apply and on disable.
    /// </summary>
    private Chore animChore;
    private float prevValue;
    /// <summary>
    /// Raw value last handed to OnApply, before step rounding.
    /// </summary>
    private float applyValue;

    //------------------------------------------------------------------------
    // properties
    //------------------------------------------------------------------------

    [TitleAttribute("Value Options")]
    [ShowInInspector, CustomValueDrawer("ValueSlider")]
    public override float Value
    {
      get => value;
      set
      {
        // Clamped against the current range, so the range should be set first; SetValueAndRange
        // assigns without clamping.
        this.value = Mathf.Clamp(value, valueMin, valueMax);
        Apply();
      }
    }

    [ShowInInspector]
    public override float ValueMin
    {
      get => valueMin;
      set
      {
        valueMin = value;
        // Changing a bound does not re-clamp the stored value; it only reapplies it.
        OnRangeChanged();
      }
    }

    [ShowInInspector]
    public override float ValueMax
    {
      get => valueMax;
      set
      {
        valueMax = value;
        OnRangeChanged();
      }
    }

    [ShowInInspector]
    [EnableIf("useValueStep")]
    public override float ValueStep
    {
      get => valueStep;
      set
      {
        // Negative steps become 0, which ApplyValue treats as no stepping.
        valueStep = Mathf.Max(value, 0);
        Apply();
      }
    }

    [ShowInInspector]
    public bool UseValueStep
    {
      get => useValueStep;
      set
      {
        useValueStep = value;
        Apply();
      }
    }

#region easing / animation

    [TitleAttribute("Easing")]
    [ShowInInspector]
    public bool UseEasing
    {
      get => useEasing;
      set
      {
        useEasing = value;
        OnUseEasingChanged();
      }
    }

    [ShowInInspector, EnableIfAttribute("useEasing")]
    public Easing.Equation EasingType
    {
      get => easingType;
      set { easingType = value; }
    }

    [ShowInInspector, EnableIfAttribute("useEasing")]
    public ClockType EasingClockType
    {
      get => easingClockType;
      set { easingClockType = value; }
    }

    [ShowInInspector, EnableIfAttribute("useEasing")]
    public float EasingDelay
    {
      get => easingDelay;
      set { easingDelay = value; }
    }

    [ShowInInspector, EnableIfAttribute("useEasing")]
    public float EasingInterval
    {
      get => easingInterval;
      set { easingInterval = value; }
    }

#endregion

    public float ApplyValue
    {
      get
      {
        // calculate with valueStep
        if (useValueStep && !Mathf.Approximately(valueStep, 0))
        {
          // Floors onto the step grid toward negative infinity: applyValue 7.5 with step 2 gives
          // 6, and -1 gives -2.
          return Mathf.Floor(applyValue / valueStep) * valueStep;
        }

        return applyValue;
      }
    }

    //------------------------------------------------------------------------
    // implements
    //------------------------------------------------------------------------

    protected override void OnEnable()
    {
      base.OnEnable();

      // Changes made while inactive were skipped, so the current value is shown immediately.
      DoApply(false);
    }

    protected override void OnDisable()
    {
      // Stops the animation so OnApply is not called while disabled.
      Smart.Cleanup(ref animChore);
      
      base.OnDisable();
    }

    public override void SetValueAndRange(float value_, float valueMin_, float valueMax_)
    {
      this.valueMin = valueMin_;
      this.valueMax = valueMax_;
      // Assigned raw, without clamping, then applied once through OnRangeChanged.
      this.value = value_;

      OnRangeChanged();
    }

    protected void Apply()
    {
      DoApply(useEasing);
    }

    protected void DoApply(bool withAnim)
    {
      // Inactive meters neither animate nor apply, and prevValue is left unchanged.
      if (!IsActive())
        return;

      Smart.Cleanup(ref animChore);

      // animation
      if (withAnim)
        animChore = Chore.Execute(AnimChore());
      else
        CallOnApply(value);

      prevValue = value;
    }

    protected virtual void OnRangeChanged()
    {
      Apply();
    }
    
    protected virtual void OnUseEasingChanged()
    {
      // update currently animating
      if (animChore != null)
      {
        Smart.Cleanup(ref animChore);
        // An animation in progress is dropped and the target is shown at once.
        DoApply(false);
      }
    }

    protected abstract void OnApply();

    //------------------------------------------------------------------------
    // animation / easing
    //------------------------------------------------------------------------

    IEnumerator AnimChore()
    {
      // From, to and the curve are captured once; a later value change restarts the animation
      // through DoApply rather than altering this run.
      var from = prevValue;
      var to = value;
      var easing = Easing.Select(easingType);
      
      // Outside play mode the DateTime clock is used whatever easingClockType says.
      var clockType = Application.isPlaying ? easingClockType : ClockType.DateTime;

      var timeTracker = TimeTracker.Create(easingDelay, clockType);
      while (!timeTracker.IsIntervalOver)
        yield return WaitFor.Update();

      timeTracker = TimeTracker.Create(easingInterval, clockType);
      while (!timeTracker.IsIntervalOver)
      {
        // Progress is mapped through the chosen curve before interpolating.
        float t = easing(timeTracker.IntervalRate01);
        float current = Mathf.Lerp(from, to, t);
        CallOnApply(current);
        yield return WaitFor.Update();
      }

      // The loop exits once the interval is over without applying the end point, so the target is
      // applied exactly here.
      CallOnApply(to);
    }

    void CallOnApply(float value_)
    {
      // Stored first so ApplyValue reflects this value inside OnApply.
      applyValue = value_;
      OnApply();
    }

  }
}
