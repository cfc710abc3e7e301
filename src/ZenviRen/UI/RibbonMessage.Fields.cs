using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class RibbonMessage
    {
        /// <summary>
        /// The banners a ribbon object can show; one ribbon object may hold several.
        /// </summary>
        [System.Flags]
        public enum Type
        {
            RibbonB_1 = 1 << 0,
            RibbonB_2 = 1 << 1,
            RibbonC_1 = 1 << 2,
            BattleLog_1 = 1 << 3,
        }

        private enum State
        {
            Ready,
            Show,
            Hide,
        }

        public partial class RibbonObj
        {
            public Type type;
            public Text text;
            public List<GameObject> objectList = new List<GameObject>();
        }

        public partial class MessageInfo
        {
            public readonly string text;
            public readonly Type type;
            public readonly IEnumerator showComplete;
        }

        [SerializeField]
        private List<RibbonObj> ribbonObjList = new List<RibbonObj>();

        /// <summary>
        /// Seconds a banner stays shown, and the shorter stay while more messages wait.
        /// </summary>
        [SerializeField]
        private float defaultDelay = 2f;
        [SerializeField]
        private float fastDelay = 1f;

        private Type type;
        private Animator animator;
        private State state = State.Ready;
        private float remainWait;
        private float timeScale = 1f;
        private readonly Queue<MessageInfo> messageQueue = new Queue<MessageInfo>();
    }
}
