// Stand-in for Unity's UnityEngine.ScriptableObject: data objects made with CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
