using UnityEngine;

namespace ZenviRen.Cutscene
{
    public class WorldmapDialogue : DialogueBase
    {
        public new void Initialize()
        {
            base.Initialize();
        }

        public override CharacterBoxTemplateData GetBoxTemplate(int index)
        {
            return null;
        }

        public override void OpenSpeechBubble(string key, string text)
        {
        }
    }
}
