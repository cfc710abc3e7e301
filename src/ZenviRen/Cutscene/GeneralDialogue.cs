/*
 * Builds the battlefield-style dialogue on top of DialogueBase. It loads the battlefield box
 * templates, drops the dimmed background and adds a spotlight. It then picks each slot's template
 * from which boxes are present and anchors speech bubbles to the speaking box.
 */
using ZenviRen.Cutscene;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    public class GeneralDialogue : DialogueBase
    {
        public void Initialize()
        {
            // Base setup runs first; the lines below then replace templates and destroy
            // dimmedBackgroundImage.
            base.Initialize();

            templates = LoadTemplates("CharacterBox Battlefield");

            // Battlefield는 DimmedBackground를 사용하지 않습니다.
            Destroy(dimmedBackgroundImage);
            
            InitializeSpotlight();
        }

        void InitializeSpotlight()
        {
            Spotlight spotlightPrefab = BundleResources.Load<Spotlight>("Prefabs/Cutscene/Spotlight");
            spotlight = Instantiate(
                spotlightPrefab,
                transform);
            spotlight.Initialize();
        }

        public override CharacterBoxTemplateData GetBoxTemplate(int index)
        {
            switch(index)
            {
                case 0:
                    // Slot 0 takes the trio layout only when a box exists at index 2, so boxes at
                    // 0, 1 and 2 give Battlefield1Trio while boxes at 0 and 1 only give
                    // Battlefield1Duo; slot 1 checks index 3 instead of 2.
                    if(GetBox(2) != null)
                    {
                        return templates[CharacterBoxType.Battlefield1Trio];
                    }
                    else
                    {
                        return templates[CharacterBoxType.Battlefield1Duo];
                    }
                case 1:
                    if(GetBox(3) != null)
                    {
                        return templates[CharacterBoxType.Battlefield2Trio];
                    }
                    else
                    {
                        return templates[CharacterBoxType.Battlefield2Duo];
                    }
                case 2:
                    return templates[CharacterBoxType.Battlefield3]; 
                case 3:
                    return templates[CharacterBoxType.Battlefield4];
                default:
                    // Indexes outside 0 to 3 log an error and return null, so callers must handle
                    // null.
                    Debug.LogError("잘못된 인덱스 접근입니다.");
                    return null;
            }
            
        }


        public override void OpenSpeechBubble(string key, string text)
        {
            if(IsBoxExist(key) == true)
            {
                CharacterBox box = GetBox(key);
                // The bubble sits at the box's local position plus its own offset and is tied to
                // the box's face pivot object.
                OpenSpeechBubble(key, box.transform.localPosition + box.GetSpeechBubbleOffset(), text, box.FacePivot.gameObject);
            }
            else
            {
                Debug.LogError("알 수 없는 key: " + key);
            }
        }
    }
}
