/*
 * Row model for the personal chest list: per card, its name, total and remaining counts, and
 * whether the player owns it.
 */
using System.Collections.Generic;

namespace ZenviRen.UI.Shop
{
    public class PersonalChestScrollData : IScrollItemData
    {
        public List<CardInfo> CardInfoList = new List<CardInfo>();
        
        public class CardInfo
        {
            public string CardName;
            public int TotalCount;
            public int RemainCount;
            public bool IsMyCard;
        }
    }
}
