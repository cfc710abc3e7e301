/*
 * Declares a character's shade state. Three inspector gradients cover attackable, unreachable and
 * exhausted, and TestType selects a shade type in the inspector. The figure Image is what they
 * tint. GradientContainer pairs a shade type with its strength and ramp texture, and these
 * containers are kept both by type and in a list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class CharacterGradient
    {
        [SerializeField] Gradient attackableGradient = new Gradient();
        [SerializeField] Gradient unreachableGradient = new Gradient();
        [SerializeField] Gradient exhaustedGradient = new Gradient();
        [SerializeField] Character.GradientType TestType;

        Image figureImage;
        bool isInitialized;
        Tween gradientTween;
        readonly Dictionary<Character.GradientType, GradientContainer> gradient = new Dictionary<Character.GradientType, GradientContainer>();
        readonly List<GradientContainer> gradientList = new List<GradientContainer>();

        /// <summary>
        /// One shade: its type, how strongly it is drawn and its colour-ramp texture.
        /// </summary>
        public class GradientContainer
        {
            public readonly Character.GradientType GradientType;
            public readonly float Strength;
            public readonly Texture2D Texture;

            /// <summary>
            /// All three values are fixed at construction, so changing a strength or texture means
            /// making a new container.
            /// </summary>
            public GradientContainer(Character.GradientType gradientType, float strength, Texture2D texture)
            {
                GradientType = gradientType;
                Strength = strength;
                Texture = texture;
            }
        }
    }
}
