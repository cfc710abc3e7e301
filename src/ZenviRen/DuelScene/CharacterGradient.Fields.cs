using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class CharacterGradient
    {
        /// <summary>
        /// One shade: its type, how strongly it is drawn and its colour-ramp texture.
        /// </summary>
        public class GradientContainer
        {
            public readonly Character.GradientType GradientType;
            public readonly float Strength;
            public readonly Texture2D Texture;

            public GradientContainer(Character.GradientType gradientType, float strength, Texture2D texture)
            {
                GradientType = gradientType;
                Strength = strength;
                Texture = texture;
            }
        }
    }
}
