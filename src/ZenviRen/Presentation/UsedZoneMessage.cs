/*
 * Player-scoped used-zone messages that add or remove a card by id or clear the whole zone. There
 * is also a query whose Output field holds a card count.
 */
namespace ZenviRen.Presentation
{
    #region 카드 사용
    // Playfield 혹은 중앙에 소환된 카드
    public class AddCardToUsedZoneMessage : PlayerMessageBase
    {
        public int CardID;
    }
    
    public class RemoveUsedZoneCardMessage : PlayerMessageBase
    {
        public int CardID;
    }
    
    public class ClearUsedZoneMessage : PlayerMessageBase
    {
    }

    public class CountCardInUsedZoneQuery : PlayerQueryBase
    {
        public int Output;
    }
    
    #endregion
}
