using System;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Marks a shot factory's method that makes the shot of one kind of duel execution.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ShotAttribute : Attribute
    {
    }
}
