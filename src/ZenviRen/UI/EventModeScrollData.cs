/*
 * Event scroll data that carries the stage group shown by one list item.
 */
namespace ZenviRen.UI
{
using ZenviRen.Data;
using UnityEngine;
public class EventModeScrollData : EventScrollData
{
    public EventModeStageGroupData StageGroupData { get; set; }
}
}
