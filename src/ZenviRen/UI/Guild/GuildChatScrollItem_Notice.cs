/*
 * A notice row shows the notice text and, for ChatType.Notice, switches its StatusSelector to
 * "Default". Any other type only logs a warning. Height is the row's own rect height.
 */
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollItem_Notice : ScrollItem, IHeight
    {
        [SceneObject("./Text")] private Text text = null;

        private StatusSelector statusSelector = null;

        public float Height => (transform as RectTransform).rect.height;

        protected override void Awake()
        {
            base.Awake();
            // The selector is looked up once on the same GameObject, and SetData depends on it
            // being there.
            this.statusSelector = GetComponent<StatusSelector>();
        }
            
        public override void SetData(IScrollItemData data)
        {
            var chatDataNotice = data as ChatData_Notice;
            FontManager.CheckDefaultFont(text).text = chatDataNotice.ChatText;
           
            switch (chatDataNotice.ChatType)
            {
                case ChatType.Notice:
                    this.statusSelector.Set("Default");
                    break;

                default:
                    Debug.LogWarning("적절한 ChatType이 아닙니다.");
                    break;
            }
        }
    }
}
