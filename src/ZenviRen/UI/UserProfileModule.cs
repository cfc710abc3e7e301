/*
 * Declares the message types for profile updates, carrying gold, gem and leader card data, inside
 * an otherwise empty module; each message is a plain property holder.
 */
using DG.Tweening;
using Melvezo;
using EvtaRel;
using EvtaRel.Data;
using SELRINOR.Network;

namespace ZenviRen.UI
{
    public class UserProfileModule : Module
    {
        public class UpdateData : MessageBase
        {
            public int Gold { get; set; }
            public int Gem { get; set; }
            public EvtaRel.Data.CardData LeaderCardData { get; set; }
        }

        public class UpdageGold : MessageBase
        {
            public int Gold { get; set; }
        }

        public class UpdateGem : MessageBase
        {
            public int Gem { get; set; }
        }

        public class UpdateLeader : MessageBase
        {
            public EvtaRel.Data.CardData LeaderCardData { get; set; }
        }
    }
}
