/*
 * Stores named color sets ("statuses") and applies the one matching a given name to a list of
 * targets. The inspector button Initialize builds that list from this object and its descendants.
 * AddStatus then creates a status from the current list, so Initialize has to run before AddStatus
 * for the status to cover the current targets. Set is the entry point for other code: it finds the
 * component on an object and applies a status by name.
 */
using ZenviRen;
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using Sirenix.OdinInspector;

namespace ZenviRen.Presentation
{
    [DisallowMultipleComponent]
    public partial class ColorSelector : MonoBehaviour
    {
        public static void Set(GameObject gameObject, string statusName)
        {
            // A null object, an empty name, or an object without a ColorSelector makes Set return
            // without logging; only a name that no status has is logged as an error.
            if ((gameObject == null) || (statusName.IsNullOrEmpty()))
            {
                return;
            }

            var handler = gameObject.GetComponent<ColorSelector>();
            if (handler != null)
            {
                bool isSucceded = handler.Apply(statusName);
                if (isSucceded == false)
                {
                    Debug.LogError(gameObject.name + "의 ColorSelector에 " + statusName + " 상태가 없습니다.");
                }
            }
        }

        [HorizontalGroup("MidButton")]
        [Button(ButtonSizes.Medium)]
        void Initialize()
        {
            // The list is rebuilt from scratch, so targets collected earlier are discarded.
            targetList = new System.Collections.Generic.List<Target>();
            if (transform.GetComponent<Image>()){targetList.Add(new Target(transform.gameObject, TargetType.Image));}
            if (transform.GetComponent<ParticleSystem>()) { targetList.Add(new Target(transform.gameObject, TargetType.ParticleSystem)); }
            CollectChildsProperties(transform);
        }

        void CollectChildsProperties(Transform obj)
        {
            int childCount = obj.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Transform children = obj.GetChild(i);
                // A child that has its own ColorSelector is added as one ColorSelector target and
                // its subtree is not searched, so each nested selector handles its own children.
                if (children.GetComponent<ColorSelector>()) { targetList.Add(new Target(children.gameObject, TargetType.ColorSelector)); }
                else
                {
                    // A child may be added twice, once as an Image and once as a ParticleSystem,
                    // when it has both components.
                    if (children.GetComponent<Image>()) { targetList.Add(new Target(children.gameObject, TargetType.Image)); }
                    if (children.GetComponent<ParticleSystem>()) { targetList.Add(new Target(children.gameObject, TargetType.ParticleSystem)); }
                    CollectChildsProperties(children);
                }
            }
        }

        [HorizontalGroup("MidButton")]
        [Button(ButtonSizes.Medium)]
        void AddStatus()
        {
            Status newStatus = new Status(targetList);
            statusList.Add(newStatus);
        }

        public System.Collections.Generic.List<string> GetStatusList()
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            foreach(var status in statusList)
            {
                result.Add(status.ColorSetName);
            }

            return result;
        }

        public bool Apply(string statusName)
        {
            // The first status with a matching name is applied and the search stops; later
            // statuses with the same name are never used.
            foreach (var status in statusList)
            {
                if (status.ColorSetName == statusName)
                {
                    status.Apply();
                    return true;
                }
            }
            return false;
        }
    }
}
