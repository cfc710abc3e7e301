using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Protocol;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// In a duel against another player, the notice that the opponent has not come yet: shown
    /// until the duel starts. A result that comes while it is up is held and shown once the wait
    /// is over.
    /// </summary>
    public class ShowWaitOpponentMessageModule : Module
    {
        public class ShowOpponentWaitMessage : PresentationMessageBase { }

        public class DisableOpponentWaitMessage : PresentationMessageBase { }

        /// <summary>
        /// True when the result is held because the opponent is still awaited.
        /// </summary>
        public class UpdateOpponentWaitingStatus : PresentationQueryBase
        {
            public PVPResult Result;
        }

        private const string NoticePath = "Front UI Layer/WaitOpponentMessage";

        private GameObject notice;
        private bool isWaiting;
        private PVPResult? heldResult;

        [Handler]
        private void OnHandle(ShowOpponentWaitMessage msg)
        {
            isWaiting = true;
            SetNoticeActive(true);
        }

        [Handler]
        private void OnHandle(DisableOpponentWaitMessage msg)
        {
            isWaiting = false;
            SetNoticeActive(false);

            if (heldResult != null)
            {
                var result = heldResult.Value;
                heldResult = null;
                new ShowDuelResultMessage { Result = result }.Dispatch();
            }
        }

        [Handler]
        private bool OnHandle(UpdateOpponentWaitingStatus query)
        {
            if (!isWaiting)
            {
                return false;
            }

            heldResult = query.Result;
            return true;
        }

        /// <summary>
        /// The notice is kept once found, as an inactive object can't be found again.
        /// </summary>
        private void SetNoticeActive(bool active)
        {
            if (notice == null)
            {
                notice = GameObject.Find(NoticePath);
            }
            if (notice != null)
            {
                notice.SetActive(active);
            }
        }
    }
}
