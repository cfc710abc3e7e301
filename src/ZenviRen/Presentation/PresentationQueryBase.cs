using EvtaRel;
using Melvezo;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// A query the presentation asks of the duel scene's parts; the answer is filled into it.
    /// </summary>
    public class PresentationQueryBase : QueryBase
    {
    }

    /// <summary>
    /// A presentation query about one player's side.
    /// </summary>
    public class PlayerQueryBase : PresentationQueryBase
    {
        public PlayerNo Player;
    }
}
