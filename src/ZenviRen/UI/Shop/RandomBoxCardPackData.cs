namespace ZenviRen.UI.Shop
{
    /// <summary>
    /// The card pack a random box presentation opens: RandomBoxKey is the shop item the cards
    /// came from, whose box gives the pack its picture.
    /// </summary>
    public class RandomBoxCardPackData
    {
        public string RandomBoxKey;
    }
}
