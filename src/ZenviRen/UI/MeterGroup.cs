/*
 * Fans one meter interface out to several Meters. Each property setter stores the value locally
 * and assigns it to every child, while SetValueAndRange forwards to each non-null child without
 * touching the group's own fields, so the getters keep their previous values after it.
 */
using UnityEngine;
using Melvezo;
using Sirenix.OdinInspector;

namespace ZenviRen.UI
{
  [ExecuteInEditMode]
  public class MeterGroup : MeterBase
  {
    [SerializeField, HideInInspector] private float value;
    [SerializeField, HideInInspector] private float valueMin;
    [SerializeField, HideInInspector] private float valueMax;
    [SerializeField, HideInInspector] private float valueStep;
    /// <summary>
    /// Child meters; each clamps and eases on its own, so children with different ranges can show
    /// different results for the same input.
    /// </summary>
    [SerializeField] private Meter[] meters = new Meter[0];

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
        // Stored unclamped here, while each child clamps against its own range.
        this.value = value;
        foreach (var meter in meters)
          meter.Value = value;
      }
    }

    [ShowInInspector]
    public override float ValueMin
    {
      get => valueMin;
      set
      {
        valueMin = value;
        foreach (var meter in meters)
          meter.ValueMin = value;
      }
    }

    [ShowInInspector]
    public override float ValueMax
    {
      get => valueMax;
      set
      {
        valueMax = value;
        foreach (var meter in meters)
          meter.ValueMax = value;
      }
    }

    [ShowInInspector]
    public override float ValueStep
    {
      get => valueStep;
      set
      {
        // Children floor negative steps to 0, while this field keeps the raw value.
        valueStep = value;
        foreach (var meter in meters)
          meter.ValueStep = value;
      }
    }

    //------------------------------------------------------------------------
    // implements
    //------------------------------------------------------------------------

    public override void SetValueAndRange(float value_, float valueMin_, float valueMax_)
    {
      if (meters == null)
        return;

      foreach (var meter in meters)
      {
        // Unity's object bool test skips unassigned or destroyed entries.
        if (meter)
        {
          meter.SetValueAndRange(value_, valueMin_, valueMax_);
        }
      }
    }
  }
}
