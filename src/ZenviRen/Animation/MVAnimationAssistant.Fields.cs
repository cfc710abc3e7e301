using UnityEngine;

namespace ZenviRen.Animation
{
    public partial class MVAnimationAssistant
    {
        /// <summary>
        /// The filter the begin and end messages are sent under; empty means the hierarchy path.
        /// </summary>
        public string EventName = string.Empty;

        private GameObject gameObj;
        private Animator animator;
        private string messageFilter;

        public partial class MVAnimationMessageBase
        {
            public GameObject GameObject;
            public Animator Animator;
        }
    }
}
