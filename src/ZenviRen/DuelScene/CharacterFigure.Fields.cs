/*
 * Holds the figure's parts wired in the scene, its image, glow, billboard and root, read-only,
 * beside lookups for the camera and the owning character and the state its tweens keep.
 */
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class CharacterFigure
    {
        [SerializeField] Image image;
        [SerializeField] Image glow;
        [SerializeField] RectTransform billboard;
        [SerializeField] Transform figureTransform;

        public Image Image { get { return image; } }
        public Image Glow { get { return glow; } }
        public RectTransform Billboard { get { return billboard; } }

        /// <summary>
        /// The figure's root, scaled by the idle animation.
        /// </summary>
        public Transform Transform { get { return figureTransform; } }

        Camera gameCamera
        {
            // Not cached: each read looks the camera up again by this name.
            get { return GameObjectEx.Find<Camera>("GameCamera"); }
        }

        /// <summary>
        /// The character this figure is the picture of.
        /// </summary>
        Character Character
        {
            // Each read searches again from this object upward, so the nearest Character among its
            // ancestors is returned.
            get { return GetComponentInParent<Character>(); }
        }

        Vector3 initialScale;
        Tween idleTween;
        Tween glowTween;
        bool onShakePlaying;
    }
}
