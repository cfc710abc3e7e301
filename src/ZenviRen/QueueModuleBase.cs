using System;
using EvtaRel.Duel;
using Melvezo;
using Newtonsoft.Json.Linq;
using SELRINOR.Network;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace ZenviRen
{
    /// <summary>
    /// The Matching state's module of one PVP mode: as the matching screen opens it puts the
    /// player in the mode's line with the current deck; when the server finds a match the way
    /// back is locked and the match is confirmed; when the server has made the room, the duel is
    /// made from it. Going back cancels and returns to the mode's own state.
    /// </summary>
    public abstract class QueueModuleBase : Module
    {
        public class LockBackButton : MessageBase { }
        public class UnlockBackButton : MessageBase { }

        readonly MVStateModule.State baseState;
        readonly DuelType duelType;

        protected QueueModuleBase(MVStateModule.State baseState, DuelType duelType)
        {
            this.baseState = baseState;
            this.duelType = duelType;
        }

        protected abstract void ProcessCancel(Action successCallback, Action<LogicError> failCallback);
        protected abstract void ProcessWait(int deckIndex);
        protected abstract void ProcessConfirm();

        bool historyPopped;

        /// <summary>
        /// Leaves the line and goes back to the mode's state; once matched the server refuses,
        /// and the match goes on. The matching screen's own back goes the history's way, so that
        /// the module's entry (pushed as it came in, calling back here) goes with it.
        /// </summary>
        public void SwitchToCancelState()
        {
            if (!historyPopped)
            {
                new UIHistoryModule.PopHistory().Dispatch();
                return;
            }
            ProcessCancel(
                () => new MVStateModule.SwitchToState(baseState).Dispatch(),
                error => Trace.Error("Cancel is Failed: " + error.msg));
        }

        /// <summary>
        /// Heard before the history runs the popped entry's OnBack: the entry is the module's.
        /// </summary>
        [Handler(HandlerPriority.Early)]
        void OnHandle(UIHistoryModule.PopHistory msg)
        {
            historyPopped = true;
        }

        [Handler("Matching")]
        void OnHandle(MVStateModule.StateSwitchComplete msg)
        {
            ProcessWait(GameSystem.FindModule<DeckModule>().CurrentDeckIndex);
        }

        [Handler]
        void OnHandle(InboxMessageReceived msg)
        {
            if (msg.Message.type != InboxTypeOf(duelType))
                return;

            var notice = JObject.Parse(msg.Message.message);
            switch ((string)notice["notify"])
            {
                case "MATCH_FOUND":
                    new LockBackButton().Dispatch();
                    ProcessConfirm();
                    break;
                case "MATCH_COMPLETE":
                    new UnlockBackButton().Dispatch();
                    DuelFactory.CreatePvpDuel(duelType, notice["roomInfo"].ToObject<PVPRoomInfo>(), (string)notice["duel"]);
                    break;
            }
        }

        static InboxType InboxTypeOf(DuelType type)
        {
            switch (type)
            {
                case DuelType.RankingPVP:
                    return InboxType.RankingPVPMatch;
                case DuelType.LabArena:
                    return InboxType.LabArena;
                default:
                    return InboxType.PVPMatch;
            }
        }
    }
}
