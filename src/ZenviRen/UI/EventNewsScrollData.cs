/*
 * Event scroll data with optional clear and maximum counts.
 */
namespace ZenviRen.UI
{
using System;
using UnityEngine;
public class EventNewsScrollData : EventScrollData
{
    public Nullable<int> ClearCount { get; set; }

    public Nullable<int> MaxCount { get; set; }
}
}
