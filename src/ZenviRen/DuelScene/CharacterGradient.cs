/*
 * Keeps a stack of gradient overlays for a figure image; the last entry of gradientList is the
 * visible one. Pushing or popping writes the old top as start texture and the new top as end
 * texture, then tweens _GradientStrength from 0 to 1 over 0.15 s to cross-fade; clearing fades
 * strength from its current value to 0 and only then unsets the end texture. Initialize must run
 * before TurnOn does anything, and an Exhausted gradient on top blocks every other type from being
 * turned on.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class CharacterGradient : MonoBehaviour
    {
        /// <summary>
        /// An empty stack reports None and a null container.
        /// </summary>
        public Character.GradientType CurrentGradientType => gradientList.IsEmpty() ? Character.GradientType.None : gradientList.Last().GradientType;
        public GradientContainer CurrentGradient => gradientList.IsEmpty() ? null : gradientList.Last();

        float GradientStrength
        {
            get => figureImage.material.GetFloat("_GradientStrength");
            set => figureImage.material.SetFloat("_GradientStrength", value);
        }

        public void Initialize(Image figureImage)
        {
            // Types without a case in CreateGradientContainer map to null.
            foreach (var type in GetGradientTypes())
            {
                gradient[type] = CreateGradientContainer(type);
            }
            this.figureImage = figureImage;
            isInitialized = true;
        }

        /// <summary>
        /// Each type appears at most once: an earlier entry is removed before the push. With
        /// [Enemy, Attackable], TurnOn(Enemy) gives [Attackable, Enemy].
        /// </summary>
        public void TurnOn(Character.GradientType gradientType)
        {
            if (!isInitialized)
                return;

            if (CurrentGradientType == gradientType)
                return;

            if (CurrentGradientType == Character.GradientType.Exhausted)
                return;

            // remove if already added
            gradientList.Remove(g => g.GradientType == gradientType);
            PushGradient(gradient[gradientType]);
        }

        /// <summary>
        /// A null type means the top entry. A single matching entry fades out completely, a
        /// matching top cross-fades to the next one, and a non-top entry is removed without
        /// touching the material.
        /// </summary>
        public void TurnOff(Character.GradientType? gradientType = null)
        {
            if (!IsRemoveable(gradientType))
                return;

            if (gradientList.Count == 1 && (gradientType is null || CurrentGradientType == gradientType))
            {
                ClearGradient();
            }
            else if (CurrentGradientType == gradientType || gradientType is null)
            {
                PopGradient();
            }
            else
            {
                gradientList.Remove(g => g.GradientType == gradientType && gradientType is not null);
            }
        }

        public bool IsCurrent(Character.GradientType type) => CurrentGradientType == type;
        public void Refresh()
        {
            SetGradient(CurrentGradient);
        }

        void PushGradient(GradientContainer newGradient)
        {
            SetGradient(newGradient, CurrentGradient);
            gradientList.Add(newGradient);
        }
        void PopGradient()
        {
            // Reached only with two or more entries, so an element remains after the removal.
            var lastGradient = gradientList.RemoveLast();
            var secondLastGradient = gradientList.Last();
            SetGradient(secondLastGradient, lastGradient);
        }

        void SetGradient(GradientContainer newGradient, GradientContainer oldGradient = null)
        {
            // A null start is skipped, so the blend is enabled only when there is a previous
            // gradient to fade from.
            SetStartGradient(oldGradient);
            SetEndGradient(newGradient);
            CreateGradientTween(0f, 1f);
        }
        void ClearGradient()
        {
            gradientList.Clear();
            UnsetStartGradient();
            // Fading from the current strength avoids a jump mid-fade; the end texture stays set
            // until the fade completes.
            CreateGradientTween(GradientStrength, 0f, UnsetEndGradient);
        }

        void CreateGradientTween(float startValue, float endValue, Action onComplete = null)
        {
            // Only one tween writes strength at a time; a killed tween's pending onComplete, such
            // as UnsetEndGradient, does not run.
            KillGradientTween();
            gradientTween = startValue.ToFloat(endValue, 0.15f, t =>
            {
                GradientStrength = t;
            });
            gradientTween.OnComplete(() =>
            {
                if (onComplete is not null)
                    onComplete();

                gradientTween = null;
            });
            Presentation.Holder.Add(gradientTween);
        }

        void KillGradientTween()
        {
            if (gradientTween is not null && !gradientTween.IsComplete())
                gradientTween.Kill();
        }

        void SetStartGradient(GradientContainer container)
        {
            if (container == null)
                return;

            figureImage.material.SetTexture("_GradientStartTex", container.Texture);
            figureImage.material.SetFloat("_GradientStartStrength", container.Strength);
            figureImage.material.SetFloat("_UseGradientBlend", 1f);
            figureImage.material.EnableKeyword("USE_GRADIENT_BLEND");
        }
        void SetEndGradient(GradientContainer container)
        {
            if (container == null)
                return;

            figureImage.material.SetTexture("_GradientEndTex", container.Texture);
            figureImage.material.SetFloat("_GradientEndStrength", container.Strength);
            figureImage.material.SetFloat("_UseGradientColor", 1f);
            figureImage.material.EnableKeyword("USE_GRADIENT_COLOR");
        }
        void UnsetStartGradient()
        {
            figureImage.material.SetTexture("_GradientStartTex", null);
            figureImage.material.SetFloat("_GradientBlendStrength", 0f);
            figureImage.material.SetFloat("_UseGradientBlend", 0f);
            figureImage.material.DisableKeyword("USE_GRADIENT_BLEND");
        }
        void UnsetEndGradient()
        {
            figureImage.material.SetTexture("_GradientEndTex", null);
            figureImage.material.SetFloat("_UseGradientColor", 0f);
            figureImage.material.DisableKeyword("USE_GRADIENT_COLOR");
            gradientTween = null;
        }

        /// <summary>
        /// Enemy reuses the attackable texture at 0.4 strength.
        /// </summary>
        GradientContainer CreateGradientContainer(Character.GradientType type)
        {
            switch (type)
            {
                case Character.GradientType.Enemy: return new GradientContainer(type, 0.4f, attackableGradient.CreateOrFindTexture());
                case Character.GradientType.Attackable: return new GradientContainer(type, 1f, attackableGradient.CreateOrFindTexture());
                case Character.GradientType.Unreachable: return new GradientContainer(type, 1f, unreachableGradient.CreateOrFindTexture());
                case Character.GradientType.Exhausted: return new GradientContainer(type, 1f, exhaustedGradient.CreateOrFindTexture());
                default: return null;
            }
        }

        /// <summary>
        /// TurnOff proceeds only when this is true. Since &amp;&amp; binds before ||, it is false
        /// for an empty stack, for Enemy on top, and for Exhausted on top unless Exhausted is the
        /// type asked for: TurnOff(Exhausted) passes, TurnOff() does not.
        /// </summary>
        bool IsRemoveable(Character.GradientType? type)
        {
            if (gradientList.IsEmpty())
                return false;

            bool isCurrentEnemy = CurrentGradientType == Character.GradientType.Enemy;
            bool isCurrentExhausted = CurrentGradientType == Character.GradientType.Exhausted;
            bool willSetExhausted = type == Character.GradientType.Exhausted && type is not null;
            bool removeable = isCurrentEnemy || isCurrentExhausted && !willSetExhausted;
            return !removeable;
        }

        Character.GradientType[] GetGradientTypes()
        {
            return (Character.GradientType[])Enum.GetValues(typeof(Character.GradientType));
        }

        /// <summary>
        /// Editor button that pushes TestType directly, without the checks or duplicate removal
        /// done by TurnOn.
        /// </summary>
        [Button(ButtonSizes.Medium)]
        void TestGradientType()
        {
            gradient[TestType] = CreateGradientContainer(TestType);
            PushGradient(gradient[TestType]);
        }
    }
}
