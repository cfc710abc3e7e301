/*
 * Declares no fields either; its type alone sets it apart from SpinWheelMessage.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Presentation
{
    public class StopSpinWheelMessage : PlayerMessageBase
    {
    }
}
