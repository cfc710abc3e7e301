/*
 * Stores any object on a GameObject through a TagComponent. SetTag adds the component on first use
 * and overwrites any earlier tag; GetTag returns null when no component exists and never adds one.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/View/" + CLASS_NAME)]
    public partial class TagComponent : MonoBehaviour
    {
        //----------------------------------------------------------
        //   Set/Get method
        //----------------------------------------------------------
        public static void SetTag(GameObject gameObj, object tag)    { SetTag(gameObj.transform, tag); }
        public static void SetTag(Transform tr, object tag)
        {
            var component = tr.GetComponent<TagComponent>();
            if (component == null)
                component = tr.gameObject.AddComponent<TagComponent>();
            component.Tag = tag;
        }


        public static object GetTag(GameObject gameObj) { return GetTag(gameObj.transform); }
        public static object GetTag(Transform tr)
        {
            var component = tr.GetComponent<TagComponent>();
            if (component == null)
                return null;
            return component.Tag;
        }
    }
} // namespace Melvezo
