/*
 * Turns a server notice into a popup. Parse reads a JSON array and uses its first element as a
 * locale-code-to-text dictionary. The module's handler picks the entry for the current target
 * language and dispatches an open-popup request with that text. The popup shows the text with a
 * Show state and closes itself three seconds after opening.
 */
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.UI;
using StateSelector = ZenviRen.UI.StateSelector;
using ZenviRen.UI.Modal;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen
{
    internal class LiveNoticeMessage : MessageBase
    {
        public readonly Dictionary<string, string> LocaleMessages;

        public LiveNoticeMessage(Dictionary<string, string> locale)
        {
            LocaleMessages = locale;
        }

        /// <summary>
        /// 서버로부터 받은 메시지를 Parsing한다.
        /// </summary>
        /// <param name="msg">대상 메시지</param>
        public static LiveNoticeMessage Parse(string msg)
        {
            // 메시지는 JArray 형태이며 첫 번째 항목을 로케일별 메시지 사전으로 사용한다.
            var token = JArray.Parse(msg).First;
            var dict = token.ToObject<Dictionary<string, string>>();
            return new LiveNoticeMessage(dict);
        }
    }

    internal class LiveNoticeModule : Module
    {
        public LiveNoticeModule()
        {
            
        }

        [Handler]
        private void OnHandle(LiveNoticeMessage msg)
        {
            var key = ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage.ToLocaleCode();
            // Keys are compared with the code from ToLocaleCode, so a notice with no entry, or an
            // empty entry, for the current language ends here without any popup.
            if (msg.LocaleMessages.ContainsKey(key) == false)
            {
                return;
            }

            var message = msg.LocaleMessages[key];
            if (message.IsNullOrEmpty())
            {
                return;
            }

            var openMessage = new ModalModule.OpenLiveNoticePopup();
            openMessage.NoticeMessage = message;
            openMessage.Dispatch();
        }
    }

    public class LiveNoticePopup : BasePopup
    {
        [SceneObject("./FixFrame/NoticeBg")]
        private StateSelector.TweenSelector_V3 selector;
        [SceneObject("./FixFrame/NoticeBg/NoticeText")]
        private Text noticeText;

        protected override void Awake()
        {
            base.Awake();
            
            // OnOpen schedules a CloseCall three seconds later, and the CloseCall handler below
            // calls Close, so each opened notice dismisses itself.
            OnOpen = () =>
            {
                var msg = new CloseCall();
                msg.DelayedDispatch(3.0f);
            };
            
            IsSytemPopup = true;
        }
        
        public void Initialize(string noticeMessage)
        {
            // CheckDefaultFont swaps a BMDOHYEON font for the target language's version before the
            // text is assigned.
            noticeText.CheckDefaultFont().text = noticeMessage;
            
            Open();
        }

        [Handler]
        private void OnHandle(CloseCall msg)
        {
            Close();
        }

        public override Tween GetOpenSequence()
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallbackFix(() => selector.Set("Show"));

            return sequence;
        }

        public override Tween GetCloseSequence()
        {
            // Unity's overloaded equality makes a destroyed popup compare equal to null, so no
            // close tween is built in that case.
            if (gameObject == null)
            {
                return null;
            }

            var sequence = DOTween.Sequence();
            // The near-zero dummy tween delays the Hide callback by one tiny step, and the 0.5 s
            // empty tween joined at the callback's position keeps the sequence running about half
            // a second after Hide is set.
            sequence.Append(DOTween.To(() => 0.0f, v => { }, 0.0f, 0.0001f));
            sequence.AppendCallbackFix(() => selector.Set("Hide"));
            sequence.Join(DOTween.To(() => 0.0f, v => { }, 0.0f, 0.5f));

            return sequence;
        }

        private class CloseCall : MessageBase
        {
        }
    }
}
