/*
 * Timings for a life gauge's tweens, its parts and its state: a fore and a back bar, and a
 * difference text that moves and fades, with its copies reused from a pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    partial class BattlefieldLifeGauge
    {
        [SerializeField] float foreDuration = 0.3f;
        [SerializeField] Ease foreEase = Ease.OutQuad;
        [SerializeField] float backDuration = 0.5f;
        [SerializeField] Ease backEase = Ease.OutQuad;
        [SerializeField] float backDelay = 0.3f;
        [SerializeField] float diffMoveDuration = 1f;
        [SerializeField] Ease diffMoveEase = Ease.OutQuad;
        [SerializeField] float diffAlphaDuration = 0.5f;
        [SerializeField] Ease diffAlphaEase = Ease.Linear;
        [SerializeField] float diffAlphaDelay = 0.5f;

        Text lifeText;
        Text diffText;
        Image foreBar;
        Image backBar;
        Image lightEffect;
        /// <summary>
        /// Parent sizes kept for placing the light effect and the difference text.
        /// </summary>
        float lightEffectParentWidth;
        float diffTextParentHeight;

        int max;
        int current;
        bool isHideHp;
        bool isToggledLight;
        Sequence maxTweener;

        /// <summary>
        /// Copies of the difference text, reused.
        /// </summary>
        readonly Pool pool = new Pool();

        private partial class Pool
        {
            /// <summary>
            /// The text the pool copies; list holds the copies made from it.
            /// </summary>
            public Text Original;
            readonly List<Text> list;
        }
    }
}
