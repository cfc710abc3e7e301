/*
 * Keeps this object's RectTransform laid over a target RectTransform with extra padding, and fits
 * it again whenever the text's layout is marked dirty. Awake fills any unset reference from the
 * children first, taking the first child Image's rect as the target.
 */
using Melvezo;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class ButtonHitbox : UIBehaviour
    {
        [SerializeField]
        RectTransform target;

        [SerializeField]
        Text text;

        RectTransform rectTF => transform as RectTransform;

        protected override void Awake()
        {
            base.Awake();

            if (target == null)
            {
                var image = GetComponentInChildren<Image>();
                if (image != null)
                {
                    target = image.rectTransform;
                }
            }

            if (text == null)
            {
                text = GetComponentInChildren<Text>();
            }

            if (text != null)
            {
                text.RegisterDirtyLayoutCallback(UpdateHitbox);
            }

            if (target == null || text == null)
            {
                Debug.LogError("target or text is null");
            }
        }

        [Button("Update")]
        void UpdateHitbox()
        {
            rectTF.pivot = target.pivot;
            rectTF.position = target.position;
            // Adds 10 to both width and height. A 100x40 target gives a 110x50 hitbox, which is 5
            // extra on each side when the shared pivot is centred.
            rectTF.sizeDelta = target.rect.size + Vector2.one * 10f;
        }
    }
}
