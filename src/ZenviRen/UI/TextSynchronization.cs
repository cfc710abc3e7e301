/*
 * Copies the text of the Text on this object into every Text in textList whenever the main text's
 * vertices go dirty and on each enable. When a TextTranslator is present, it is applied first.
 */
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI 
{
    /// <summary>
    /// 이미지 싱크 로직을 그대로 가져온 텍스트 싱크 로직
    /// </summary>
    public partial class TextSynchronization : UIBehaviour
    {
        [SerializeField]
        Text[] textList;
        private Text mainText;

        protected override void Awake()
        {
            base.Awake();
            mainText = GetComponent<Text>();
            textTranslator = GetComponent<TextTranslator>();
            mainText.RegisterDirtyVerticesCallback(() => { RefreshText(); });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RefreshText();
        }

        void RefreshText()
        {
            // Translating before copying ensures the copies receive the translated text and not
            // the untranslated key.
            if(textTranslator != null)
                textTranslator.ApplyTranslate();
            foreach (var t in textList)
            {
                FontManager.CheckDefaultFont(t).text = mainText.text;
            }
        }
    }

}
