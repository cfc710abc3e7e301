/*
 * Keeps a settable turn/phase flag and lazily builds a sibling RectTransform named HandDrawRoot.
 * The sibling copies this object's local placement under the same parent.
 */
using ZenviRen;
using ZenviRen.UI;
using EvtaRel.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SELRINOR.UI
{
    internal class MyPlayerHandInspector : UIBehaviour
    {
        public bool IsMyTurnAndPhase { get; set; }

        public RectTransform HandDrawRoot
        {
            get
            {
                // Built only on first access. The transform is copied once, so later moves of this
                // object are not followed by the root.
                if (handDrawRoot == null)
                {
                    var handDummy =
                        new GameObject("HandDrawRoot", typeof(RectTransform));
                    var myPlayerHandRoot = gameObject.GetComponent<RectTransform>();
					handDrawRoot = handDummy.GetComponent<RectTransform>();
                    // SetParent keeps world position by default, so the local values below are
                    // assigned afterwards to match this object within the shared parent.
                    handDrawRoot.SetParent(myPlayerHandRoot.parent);
                    handDrawRoot.localPosition = myPlayerHandRoot.localPosition;
                    handDrawRoot.localRotation = myPlayerHandRoot.localRotation;
                    handDrawRoot.localScale = myPlayerHandRoot.localScale;
                }

                return handDrawRoot;
            }
        }

        private RectTransform handDrawRoot;
    }
}
