/*
 * Declares the query and call messages handled by UnlockController. Queries return their answer in
 * the fields marked QueryReply.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public class UnlockMessage
    {
        public class IsAvailableProgressQuery : QueryBase
        {
            public IsAvailableProgressQuery()
            {
            }
            /// <summary>
            /// The handler appends _Enable or _Show to Progress. By default a blocked result also
            /// opens a notice dialog.
            /// </summary>
            public IsAvailableProgressQuery(string progress_, bool isShowMessage = true)
            {
                Progress = progress_;
                IsShowMessage = isShowMessage;
            }
            /// <summary>
            /// Uses the state's name as the progress key.
            /// </summary>
            public IsAvailableProgressQuery(MVStateModule.State scene_, bool isShowMessage = true)
            {
                Progress = scene_.ToString();
                IsShowMessage = isShowMessage;
            }

            public string Progress { get; set; }
            public bool IsShowMessage { get; set; }

            [QueryReply]
            public bool IsAvailable;
        }
        /// <summary>
        /// Filled with the notice keys of level-gated unlocks found during the query.
        /// </summary>
        public class GetLevelUpUnlockMessage : QueryBase
        {
            [QueryReply]
            public List<string> Message;
        }
        /// <summary>
        /// Checks the conditions directly, never records an unlock and never shows a dialog.
        /// </summary>
        public class IsWillAvailableProgressQuery : QueryBase
        {
            public IsWillAvailableProgressQuery(string progress_)
            {
                Progress = progress_;
            }

            public string Progress { get; set; }

            [QueryReply]
            public bool IsAvailable;
        }
        public class ClearStageCall : MessageBase { }
        /// <summary>
        /// The handler shows or hides FeatureObject based on the recorded _Show flag for
        /// FeatureKey.
        /// </summary>
        public class FeatureHideCall : MessageBase
        {
            public string FeatureKey { get; set; }
            public GameObject FeatureObject { get; set; }
        }
        public class UpdateUnlock : MessageBase { }
        public class InitCall : MessageBase { }
        /// <summary>
        /// Dispatched after newly set unlock flags have been saved.
        /// </summary>
        public class UnlockChangedCall : MessageBase { }
    }
}
