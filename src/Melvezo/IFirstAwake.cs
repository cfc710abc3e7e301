/*
 * Contract for objects that get a FirstAwake call, paired with an integer priority.
 */
using UnityEngine;

namespace Melvezo
{
    public interface IFirstAwake
    {
        int FirstAwakePriority { get; }
        void FirstAwake();
    }
}
