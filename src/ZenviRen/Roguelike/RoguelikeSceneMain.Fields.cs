/*
 * Declares the roguelike scene's fields: the injected run module, plus the container, texts and
 * button templates found by their scene paths.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Roguelike
{
    public partial class RoguelikeSceneMain
    {
        /// <summary>
        /// The injected RoguelikeModule, the same run state that the roguelike duel reads.
        /// </summary>
        [Injection]
        private RoguelikeModule module;

        /// <summary>
        /// Holds one "&lt;Type&gt;EventNodeButton" template per event type, then the page's buttons.
        /// </summary>
        [SceneObject("./EventCutButtons")]
        private Transform cutButtonContainer;
        private Dictionary<string, Transform> cutButtonTemplates;

        [SceneObject("./PageNumberText")]
        private Text pageNumberText;
        [SceneObject("./HpText")]
        private Text hpText;
        [SceneObject("./PowerUpText")]
        private Text powerUpText;
    }
}
