/*
 * Queues the coin-toss message at the shot's start, then makes the shot last the fixed coin-toss
 * time, which delays whatever follows.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class CoinTossShot : PresentationShotBase
    {
        public CoinTossShot(PlayerNo firstPlayerNo)
        {
            messages.Add(duration, new ShowCoinTossMessage() { FirstPlayerNo = firstPlayerNo });

            duration += PresentationTimingConstants.CoinTossDuration;
        }
    }
}
