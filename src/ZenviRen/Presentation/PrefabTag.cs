using UnityEngine;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// The resource path of the prefab an object was made from, and whether its copies go back to
    /// the effect pool when they are done.
    /// </summary>
    public class PrefabTag : MonoBehaviour
    {
        public string PrefabName;
        public bool UsePool;
    }
}
