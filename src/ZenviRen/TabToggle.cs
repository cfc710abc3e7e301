/*
 * Sets a tab button's label and divider. A label with a non-empty translation is treated as a
 * localization key and bound through the translator; any other label is shown verbatim. The child
 * "Line" image is hidden when isHideLine is true, which TabUI passes for the last tab.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    namespace UI
    {
        namespace Tab
        {
            public class TabToggle : MVUIPartBehaviour
            {
                public void Set(string label, bool isHideLine = false)
                {
                    var textComponent = transform.FindChildByName<Text>("Text");
                    var translatedText = DB.LocalizationDataRepository.TranslateText(label);
                    if (translatedText.Length > 0)
                    {
                        textComponent.SetTextTranslator(label);
                    }
                    else
                    {
                        textComponent.CheckDefaultFont().text = label;
                    }

                    Image imageComponent = transform.FindChildByName<Image>("Line");
                    imageComponent.SetActive(!isHideLine);
                }
            }
        }
    }
}
