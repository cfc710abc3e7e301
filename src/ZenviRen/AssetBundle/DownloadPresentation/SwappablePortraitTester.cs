/*
 * Editor helper that removes itself in play mode and, in edit mode, deletes every descendant of
 * TestTarget while keeping TestTarget itself.
 */
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    [ExecuteInEditMode]
    public partial class SwappablePortraitTester : MonoBehaviour
    {
        void Awake()
        {
            if (Application.isPlaying == true)
                Destroy(this);
        }

        [DisableInPlayMode]
        public void ClearChildren()
        {
            if (TestTarget != null)
            {
                // Passing true includes inactive children, Except drops the root itself, and
                // ToList takes a snapshot before anything is destroyed.
                var children = TestTarget.gameObject.GetComponentsInChildren<Transform>(true).Except(new[] { TestTarget.transform }).ToList();
                foreach (var child in children)
                    DestroyImmediate(child.gameObject);
            }
        }
    }
}
