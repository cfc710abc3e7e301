/*
 * Declares no fields, so only its type sets it apart from PlayerMessageBase.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.Presentation
{
    public class SpinWheelMessage : PlayerMessageBase
    {
    }
}
