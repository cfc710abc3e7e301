using UnityEngine;

namespace ZenviRen.UI
{
    public partial class SimpleLayoutRepeater
    {
        /// <summary>
        /// The direction the children are laid along.
        /// </summary>
        [SerializeField] Vector2 direction = new Vector2(1f, 0f);
        [SerializeField] float spacing;
    }
}
