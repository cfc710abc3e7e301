using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class BattlefieldBackground
    {
        /// <summary>
        /// How a background moves: not at all, scaling back and forth, zooming in while fading.
        /// </summary>
        public enum PresentationType
        {
            Static,
            Yoyo,
            ZoomAndFade,
        }

        public partial class TextureData
        {
            /// <summary>
            /// The ambient sound played with the background; empty plays none.
            /// </summary>
            public string AmbienceName;

            /// <summary>
            /// How far the layers are shifted, in the canvas' size.
            /// </summary>
            public Vector2 Offset;

            /// <summary>
            /// The tint of the opponent's turn.
            /// </summary>
            public Gradient gradient = new Gradient();

            /// <summary>
            /// The character boxes' background sprite on this battlefield.
            /// </summary>
            public string defaultCharacterBoxBackgroundPath;
        }

        [SerializeField] List<TextureData> data = new List<TextureData>();

        [SerializeField] Image image1;
        [SerializeField] Image image2;
        [SerializeField] Image mask;
        [SerializeField] Image cutsceneOverlay;

        [SerializeField] GameObject containerObj;
        [SerializeField] GameObject layerContainerObj;
        [SerializeField] GameObject layerBackContainerObj;
        [SerializeField] Transform layerContainer;
        [SerializeField] Transform layerBackContainer;

        [SerializeField] Vector2 pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] float scaleDuration = 1f;
        [SerializeField] float fadeDuration = 0.5f;
        [SerializeField] float startAlpha;

        [Melvezo.SceneObject("GameCamera")] Camera gameCamera;
    }
}
