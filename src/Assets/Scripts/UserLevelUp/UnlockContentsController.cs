/*
 * Fills the level-up unlock ribbon with one translated text line per localization key, or hides
 * the ribbon when there is no unlock data.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UserLevelUp
{
    partial class UnlockContentsController : MonoBehaviour
    {
        public void InitContents(LevelUnlockContentData unlockContents)
        {
            if(unlockContents == null)
            {
                contentRibbon.SetActive(false);
                return;
            }
            contentRibbon.SetActive(true);
            // Old lines are removed first, so calling this again replaces the list instead of
            // adding to it.
            viewportContent.ClearChildren();

            var locList = unlockContents.UnlockContentsLocalizationKey;
            foreach(var contentLoc in locList)
            {
                var text = LocalizationDataRepository.TranslateText(contentLoc);
                var obj_text = Instantiate(contentTextPrefap, viewportContent);
                obj_text.SetActive(true);
                var textComp = FontManager.CheckDefaultFont(obj_text.GetComponent<Text>());
                textComp.text = text;
                // Position and scale are reset after parenting so each line sits at the parent's
                // origin at unit scale, whatever values the prefab carries.
                obj_text.gameObject.transform.localPosition = Vector3.zero;
                obj_text.transform.localScale = Vector3.one;
            }
        }
    }
}
