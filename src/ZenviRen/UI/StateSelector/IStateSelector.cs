/*
 * Its one method, Set, takes a name and returns a bool.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector {
    public interface IStateSelector {
        bool Set(string name);
    }
}
