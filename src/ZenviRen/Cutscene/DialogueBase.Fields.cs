using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    public abstract partial class DialogueBase
    {
        /// <summary>
        /// The dialogue's box layouts, loaded by the subclass from its template set.
        /// </summary>
        protected Dictionary<CharacterBoxType, CharacterBoxTemplateData> templates;
        protected Spotlight spotlight;

        /// <summary>
        /// The layout of the box at that place on the screen; null for a place the dialogue has
        /// none for.
        /// </summary>
        public abstract CharacterBoxTemplateData GetBoxTemplate(int index);

        /// <summary>
        /// Opens a speech bubble saying text at the speaker of that key.
        /// </summary>
        public abstract void OpenSpeechBubble(string key, string text);
    }
}
