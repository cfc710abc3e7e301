using UnityEngine;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The arrow a cutscene points with: it starts at one point and its head reaches the other.
    /// </summary>
    public class CutsceneTargetingArrow : MonoBehaviour
    {
        /// <summary>
        /// The arrow's length as drawn; an arrow with no start comes from this far above.
        /// </summary>
        public float originalArrowLength = 200f;

        /// <summary>
        /// The arrow's body, pointing up from its pivot at the tail.
        /// </summary>
        [SerializeField] RectTransform arrow;

        public void ShowTargetingArrow(Vector3 fromPosition, Vector3 toPosition, bool overrideSorting)
        {
            gameObject.SetActive(true);
            var canvas = GetComponent<Canvas>();
            if (canvas != null)
                canvas.overrideSorting = overrideSorting;

            Vector3 delta = toPosition - fromPosition;
            arrow.localPosition = fromPosition;
            arrow.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - 90f);
            arrow.sizeDelta = new Vector2(arrow.sizeDelta.x, delta.magnitude);
        }

        public void HideTargetingArrow()
        {
            gameObject.SetActive(false);
        }
    }
}
