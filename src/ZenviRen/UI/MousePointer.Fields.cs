/*
 * Holds the pointer prefabs set in the inspector, a pool of pointer objects keyed by string, and
 * the current and previous pointer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class MousePointer
    {
        [SerializeField] List<GameObject> PointerPrefabList = new List<GameObject>();

        readonly Dictionary<string, GameObject> pointerPool = new Dictionary<string, GameObject>();
        GameObject currentPointer;
        GameObject lastPointer;
    }
}
