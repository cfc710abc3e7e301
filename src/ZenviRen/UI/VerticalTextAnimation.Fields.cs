using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class VerticalTextAnimation
    {
        /// <summary>
        /// The number rolled from and to.
        /// </summary>
        [SerializeField] int Begin;
        [SerializeField] int End;
        /// <summary>
        /// Seconds one reel takes for one step.
        /// </summary>
        [SerializeField] float ChangeSpeed = 0.05f;
        /// <summary>
        /// Gap between the two texts of a reel.
        /// </summary>
        [SerializeField] float spacing;

        Text original;
        GameObject maskRoot;
        RectTransform panel;
        /// <summary>
        /// One reel per digit of End, ones digit first.
        /// </summary>
        List<AnimData> animData;
        /// <summary>
        /// Index of the highest digit that changes.
        /// </summary>
        int movingDigits;
        int stoppedDigit;
    }
}
