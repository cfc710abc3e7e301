/*
 * Lets events show or hide the Graphic on the same object through a bool, either directly or
 * inverted. It does nothing if no Graphic was found at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class GraphicToggle : UnityEngine.EventSystems.UIBehaviour
    {
        private Graphic graphic;

        #region MonoBehaviours
        protected override void Awake()
        {
            base.Awake();
            this.graphic = GetComponent<Graphic>();
        }
        #endregion

        #region Public Methods
        public void SetEnable(bool enabled)
        {
            if (this.graphic == null)
            {
                return;
            }
            this.graphic.enabled = enabled;
        }

        /// <summary>
        /// Inverted form, where passing true disables the graphic.
        /// </summary>
        public void SetEnableReverse(bool enabled)
        {
            if (this.graphic == null)
            {
                return;
            }
            this.graphic.enabled = !enabled;
        }
        #endregion
    }
}
