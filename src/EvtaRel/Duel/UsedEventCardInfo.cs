using System;

namespace EvtaRel.Duel
{
    /// <summary>
    /// An event card as it was used: by whom, which card, and on which slot (null when the card
    /// takes no target).
    /// </summary>
    public class UsedEventCardInfo : ICloneable
    {
        public PlayerNo playerNo;
        public int cardId;
        public SlotEnum? slotEnum;

        public UsedEventCardInfo(PlayerNo playerNo, int cardId, SlotEnum? slotEnum)
        {
            this.playerNo = playerNo;
            this.cardId = cardId;
            this.slotEnum = slotEnum;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// An event card that a trigger created and used: the card that caused it (OriginalCardId) and
    /// its place among the cards used this way (Order).
    /// </summary>
    public class UsedTriggerEventCardInfo : ICloneable
    {
        public int OriginalCardId;
        public int CardId;
        public int Order;

        public UsedTriggerEventCardInfo(int originalCardId, int cardId, int order)
        {
            OriginalCardId = originalCardId;
            CardId = cardId;
            Order = order;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
