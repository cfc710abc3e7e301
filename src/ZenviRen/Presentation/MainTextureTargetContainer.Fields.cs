using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Presentation
{
    internal partial class MainTextureTargetContainer
    {
        /// <summary>
        /// The images, UI particles and renderers that show the character's art.
        /// </summary>
        [SerializeField] public List<Image> ImageTargets = new List<Image>();
        [SerializeField] public List<UiParticles.UiParticles> UiParticleTargets = new List<UiParticles.UiParticles>();
        [SerializeField] public List<Renderer> Renderers = new List<Renderer>();
    }
}
