/*
 * Each serializable class here holds target values for one UI component type, each paired with a
 * bool, and its Apply writes only the values whose bool is set, leaving the rest of the component
 * untouched. Component comes from BaseProperty, and a State in StateSelector_V3 calls Apply on
 * these entries when that state is selected. For example, a CanvasGroupProperty with UseAlpha true
 * and UseBlocksRaycasts false sets alpha only.
 */
using System;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    [Serializable]
    internal class CanvasGroupProperty : BaseProperty<CanvasGroup>
    {
        public float Alpha;
        public bool UseAlpha;
        public bool BlocksRaycasts;
        public bool UseBlocksRaycasts;

        public override void Apply()
        {
            if (UseAlpha)
                Component.alpha = Alpha;
            if (UseBlocksRaycasts)
                Component.blocksRaycasts = BlocksRaycasts;
        }
    }

    [Serializable]
    internal class ShadowProperty : BaseProperty<Shadow>
    {
        public Color EffectColor;
        public bool UseEffectColor;
        
        public override void Apply()
        {
            if (UseEffectColor)
                Component.effectColor = EffectColor;
        }
    }

    [Serializable]
    internal class ToggleProperty : BaseProperty<Toggle>
    {
        public bool IsOn;
        public bool UseIsOn;
        
        public override void Apply()
        {
            if (UseIsOn)
                Component.isOn = IsOn;
        }
    }
    
    [Serializable]
    internal class UIEffectProperty : BaseProperty<UIEffect>
    {
        /// <summary>
        /// UseUseGrayscale gates UseGrayscale, UseGrayscaleStrength gates GrayscaleStrength, and
        /// _GrayscaleRamp gates GrayscaleRamp, so the gating bool is not always the one whose name
        /// starts with Use.
        /// </summary>
        public bool UseUseGrayscale;
        public bool UseGrayscale;
        public bool UseGrayscaleStrength;
        public float GrayscaleStrength;
        public Gradient GrayscaleRamp;
        public bool _GrayscaleRamp;
        
        public override void Apply()
        {
            if (UseUseGrayscale)
                Component.UseGrayscale = UseGrayscale;
            if (UseGrayscaleStrength)
                Component.GrayscaleStrength = GrayscaleStrength;
            if (_GrayscaleRamp)
                Component.GrayscaleRamp = GrayscaleRamp;
        }
    }
    
    [Serializable]
    internal class CardViewProperty : BaseProperty<CardViewImage>
    {
        /// <summary>
        /// The underscore-prefixed bool is the switch for the same-named value declared just below
        /// it.
        /// </summary>
        public bool _IsGrayScale;
        public bool IsGrayScale;
        public bool _IsBackSide;
        public bool IsBackSide;
        
        public override void Apply()
        {
            if (_IsGrayScale)
                Component.IsGrayscale = IsGrayScale;
            if (_IsBackSide)
                Component.IsBackSide = IsBackSide;
        }
    }
}
