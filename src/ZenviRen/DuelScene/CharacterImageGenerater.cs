/*
 * Shows a character's artwork inside a UI RectTransform. Initialize builds an image container on
 * the transform, a non-interactive CanvasGroup for fading, and a setter bound to the container's
 * character layer. SetCharacterImage initializes on first use, stores the requested name and FX
 * flag, and passes them to the setter to load.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Melvezo;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    [RequireComponent(typeof(RectTransform))]
    public partial class CharacterImageGenerater : MonoBehaviour
    {
        CharacterImageContainer characterImageContainer;

        CharacterImageSetter characterImageSetter;

        /// <summary>
        /// canvasGroup is assigned in Initialize, so read or write Alpha only after Initialize has
        /// run.
        /// </summary>
        public float Alpha
        {
            get
            {
                return canvasGroup.alpha;
            }
            set
            {
                canvasGroup.alpha = value;
            }
        }

        public RectTransform RectTransform { get { return rectTransform; } }



        public void Initialize()
        {
            rectTransform = GetComponent<RectTransform>();
            characterImageContainer = new CharacterImageContainer(rectTransform);

            canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
            // Interaction and raycast blocking are off, so the image does not take pointer input
            // meant for elements beneath it.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;

            // The setter needs the container's CharacterLayer, so the container must be created
            // first.
            characterImageSetter = new CharacterImageSetter(characterImageContainer.CharacterLayer);

            isInitialized = true;
        }

        public void SetCharacterImage(string characterName, bool showFxImage)
        {
            if (!isInitialized) Initialize();

            this.characterName = characterName;
            this.showFxImage = showFxImage;

            characterImageSetter.Load(characterName, showFxImage);
        }
    }
}
