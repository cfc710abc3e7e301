/*
 * Sets the object's local scale to scaleX and scaleY with Z fixed at 1 in Awake, also in the
 * editor.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public partial class SelectorBox : MonoBehaviour
    {

        private void Awake()
        {
            gameObject.transform.localScale = new Vector3(scaleX, scaleY	, 1);
        }

        void Start()
        {

        }
    }
}
