using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Animator가 상태 변경 중일 때 메시지를 사용할 수 있도록 처리해주는 컴포넌트.
    /// <para> OnStateEnter / OnStateUpdate / OnStateExit 을 처리</para>
    /// </summary>
    [AddComponentMenu("SUF/Assistant/MechanimStateAssistant")]
    public
    class MechanimStateAssistant : StateMachineBehaviour
    {
        #region	Messages

        /// <summary>
        /// 상속받은 메시지 부모 클래스.
        /// </summary>
        public
            class MessageBase : Melvezo.MessageBase
        {
            /// <summary>
            /// 메세지를 발생시킨 Animator variable
            /// </summary>
            public Animator Animator;

            /// <summary>
            /// 메세지를 발생시킨 풀 스테이트 이름
            /// </summary>
            public string FullStateName;  // animator 초기화시 name table에 등록된 이름
            /// <summary>
            /// 메세지를 발생시킨 스테이트 이름
            /// </summary>
            public string StateName;
            /// <summary>
            /// 메세지를 발생시킨 풀 스테이트 해쉬키
            /// </summary>
            public int   FullStateHash;
            /// <summary>
            /// 메세지를 발생시킨 스테이트 해쉬키
            /// </summary>
            public int   StateHash;
            /// <summary>
            /// 메세지를 발생시킨 레이어의 Index
            /// </summary>
            public int   LayerIndex;

            /// <summary>
            /// 받은 메시지가 parameter에 해당하는 상태인지 확인.
            /// </summary>
            public
                bool
            IsState(string stateName)
            {
                return StateName == stateName;
            }

            /// <summary>
            /// 받은 메시지가 parameter에 해당하는 풀 상태인지 확인.
            /// </summary>
            public
            bool
            IsFullState(string fullStateName)
            {
                return FullStateName == fullStateName;
            }
        }

        

        /// <summary>
        /// OnStateExit 처리에 사용하는 메시지 클래스.
        /// </summary>
        public class Exited : MessageBase { }

        /// <summary>
        /// Animation Event notification 과 유사한 AnimationClip 재생 완료 메시지
        /// </summary>
        public class ClipCompleted : MessageBase { }

        /// <summary>
        /// One shared instance per message type is reused by every assistant for every dispatch.
        /// Receivers must copy what they need rather than keep the message.
        /// </summary>
        static         Exited      exitedMsg = new Exited();
        static         ClipCompleted clipCompletedMsg = new ClipCompleted();

        /// <summary>
        /// 메시지 전달 대상.
        /// </summary>
        [HideInInspector]
        public object MessageReceiver;
        /// <summary>
        /// MessageReceiver가 등록되지 않았더라도 항상 메시지전달을 하는경우 true로 설정.
        /// </summary>
        public bool AlwaysDispatching;

        /// <summary>
        /// 로그를 표시 할지에 대한 여부.
        /// </summary>
        public bool PrintLog;

        /// <summary>
        /// AnimatorStateInfo를 사용할 목적으로 만든 애니메이터 업데이팅 될때 시간 체크를 위한 임시 변수
        /// </summary>
        private float t;

        /// <summary>
        /// Message Receive 설정
        /// </summary>
        public
        static
            bool
        SetReceiver(GameObject gameObj, object receiver)
        {
            return SetReceiver(gameObj.transform, receiver);
        }

        /// <summary>
        /// Message Receive 설정
        /// </summary>
        public
        static
            bool
        SetReceiver(Component compo, object receiver)
        {
            // Only the Animator on this same object is searched, and only its first
            // MechanimStateAssistant gets the receiver. Returns false if either is missing.
            var animator = compo.GetComponent<Animator>();
            if (animator == null)
                return false;

            var mechanimStateDispatch = animator.GetBehaviour<MechanimStateAssistant>();
            if (mechanimStateDispatch == null)
                return false;

            mechanimStateDispatch.MessageReceiver = receiver;
            return true;
        }

        /// <summary>
        /// Debug 로그용 PrintLog 설정
        /// </summary>
        public
        static
            bool
        SetPrintLog(GameObject gameObj, bool value)
        {
            return SetPrintLog(gameObj.transform, value);
        }

        /// <summary>
        /// Debug 로그용 PrintLog 설정
        /// </summary>
        public
        static
            bool
        SetPrintLog(Component compo, bool value)
        {
            var animator = compo.GetComponent<Animator>();
            if (animator == null)
                return false;

            var mechanimStateDispatch = animator.GetBehaviour<MechanimStateAssistant>();
            if (mechanimStateDispatch == null)
                return false;

            mechanimStateDispatch.PrintLog = value;
            return true;
        }

        void OnDestroy()
		{
			// The receiver is dropped so a destroyed or despawned assistant holds no reference to
			// it.
			MessageReceiver = null;
		}

		void OnDespawn()
		{
			MessageReceiver = null;
		}

        #endregion	// Messages

        public override
            void
        OnStateEnter(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            // t is the next normalizedTime threshold. 1.0 means the end of the first play through
            // the state.
            t = 1.0f;
        }

        public override
            void
        OnStateUpdate(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            // normalizedTime keeps counting across loops, so passing 1, 2, 3 marks each completed
            // cycle.
            if (t <= info.normalizedTime)
            {
                Dispatch(clipCompletedMsg, animator, layerIndex, info.fullPathHash, info.shortNameHash);

                // Looping states move the threshold on by one cycle, for example from 1 to 2.
                // Non-looping states push it to MaxValue, so ClipCompleted fires only once per
                // entry.
                t = info.loop ? t + 1.0f : float.MaxValue;
            }
        }
        public override
            void
        OnStateExit(Animator animator, AnimatorStateInfo info, int layerIndex)
        {
            Dispatch(exitedMsg, animator, layerIndex, info.fullPathHash, info.shortNameHash);

        }

        void
        Dispatch(MessageBase msg, Animator animator, int layerIndex, int fullStateHash, int stateHash)
        {
            msg.Animator = animator;
            // Names are looked up from the hashes on every dispatch.
            msg.FullStateName = animator.GetHashName(fullStateHash);
            msg.StateName = animator.GetHashName(stateHash);
            msg.FullStateHash = fullStateHash;
            msg.StateHash = stateHash;
            msg.LayerIndex = layerIndex;
            // A set receiver takes precedence. Without one, nothing is sent unless
            // AlwaysDispatching is on.
            if (MessageReceiver != null)
            {
                msg.DispatchTo(MessageReceiver);
            }
            else if (AlwaysDispatching)
            {
                msg.Dispatch();
            }
            // Animator is cleared after sending so the shared static message does not keep the
            // animator between dispatches.
            msg.Animator = null;
        }
    }
}
