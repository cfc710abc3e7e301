/*
 * Input sources raise these assistance messages, and MVUIInputModule turns each one into the
 * matching MVUI message. Apart from inherited members, only the drag and drop types carry data, as
 * vectors.
 */
using UnityEngine;

namespace ZenviRen
{
    namespace UI
    {
        // MVUIInputModule이 받아 처리하는 Assist 메시지 테이블
        public class MVUIMessage
        {
            /// <summary>
            /// 시스템에서 발생하는 입력에 따라 실행되는 Assistance 메시지를 나타낸다.
            /// </summary>
            public class MVUIMessageBase : Melvezo.MessageBase { }
            public class AssistClick : MVUIMessageBase { }
            public class AssistHold : MVUIMessageBase { }
            public class AssistBeginDrag : MVUIMessageBase { public Vector2 Origin; }
            /// <summary>
            /// Delta and Origin are read by MVUIInputModule and copied into its drag message as is.
            /// </summary>
            public class AssistDrag : MVUIMessageBase { public Vector2 Delta; public Vector2 Origin; }
            public class AssistDrop : MVUIMessageBase { public Vector2 Position; }
            public class AssistEnter : MVUIMessageBase { }
            public class AssistExit : MVUIMessageBase { }
            public class AssistDown : MVUIMessageBase { }
            public class AssistUp : MVUIMessageBase { }
        }
    }
}
