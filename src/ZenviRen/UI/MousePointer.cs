/*
 * Shows one pointer object at a time, chosen by prefab name. Each prefab is instantiated once
 * under this object and then reused from a pool keyed by name. Disabling hides the current pointer
 * but remembers it, so enabling shows it again. UpdatePosition moves the pointer to where the
 * screen position projects onto the world plane y = 0.
 */
using UnityEngine;
using Melvezo;

namespace ZenviRen.UI
{
    public partial class MousePointer : MonoBehaviour
    {
        public bool HasPointer
        {
            get { return currentPointer != null; }
        }

        void OnEnable()
        {
            // Restores the pointer hidden by OnDisable or Disable, so the choice survives
            // toggling.
            if (lastPointer != null)
            {
                currentPointer = lastPointer;
                currentPointer.SetActive(true);
            }
        }

        void OnDisable()
        {
            if (currentPointer == null)
                return;

            // 커서가 꺼져 있는 기간 동안에도 커서가 따라다니도록 lastPopinter 활용
            currentPointer.SetActive(false);
            lastPointer = currentPointer;
            currentPointer = null;
        }

        GameObject Initialize(string prefabName)
        {
            foreach (GameObject pointer in PointerPrefabList)
            {
                if (pointer.name == prefabName)
                {
                    GameObject newObject = Instantiate(pointer);
                    newObject.transform.SetParent(gameObject.transform);

                    // Each pooled pointer gets sorting order 19 and starts hidden until SetPointer
                    // activates it.
                    newObject.GetOrAddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 19;
                    pointerPool[prefabName] = newObject;
                    newObject.SetActive(false);
                    return newObject;
                }
            }
            Debug.LogError(prefabName + " prefab을 찾을 수 없습니다.");
            return null;
        }

        public void SetPointer(string prefabName)
        {
            if (currentPointer != null && prefabName == currentPointer.name)
                return;

            if (currentPointer != null)
                currentPointer.SetActive(false);

            // Only the first request for a name instantiates; later requests reuse the pooled
            // object.
            currentPointer = pointerPool.ContainsKey(prefabName) == false ? Initialize(prefabName) : pointerPool[prefabName];
            currentPointer.SetActive(true);
        }

        public void Disable()
        {
            if (currentPointer == null)
                return;

            currentPointer.SetActive(false);
            lastPointer = currentPointer;
            currentPointer = null;
        }



        public void UpdatePosition(Vector2 origin, Vector2 delta)
        {
            if (currentPointer == null)
                return;

            Vector2 mousePosition = origin + delta;

            Vector3 nearPoint = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, Camera.main.nearClipPlane));
            Vector3 dir = (nearPoint - Camera.main.transform.position).normalized;

            // Intersects the camera ray with the plane y = 0, where k = -nearPoint.y / dir.y. For
            // example, nearPoint.y = 10 and dir.y = -0.5 give k = 20, and the result has y = 0.
            float k = Vector3.Dot(Vector3.zero - nearPoint, Vector3.up) / Vector3.Dot(dir, Vector3.up);
            Vector3 position = nearPoint + dir * k;

            currentPointer.transform.position = position;
        }
    }
}
