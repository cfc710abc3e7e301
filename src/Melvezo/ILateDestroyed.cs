/*
 * Contract for a single callback, OnLateDestroyed, which takes no arguments and returns nothing.
 */
using UnityEngine;

namespace Melvezo
{
    public interface ILateDestroyed
    {
        void OnLateDestroyed();
    }
}
