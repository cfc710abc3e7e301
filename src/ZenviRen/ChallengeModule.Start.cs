using Melvezo;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;

namespace ZenviRen
{
    public partial class ChallengeModule
    {
        /// <summary>
        /// The server picks the opponent and deals the duel; the record as it was is kept for the
        /// result screen.
        /// </summary>
        [Handler]
        void OnHandle(StartDuelCall msg)
        {
            PreMyInfo = myInfo;
            rpc.Challenge.StartDuelAsync(ChallengeType.Advanced, deckModule.CurrentDeckIndex,
                result => DuelFactory.CreateDuel(result.opponent, myInfo, result.serializedDuel),
                error => Trace.Error("Challenge.StartDuel is Failed: " + error.msg));
        }
    }
}
