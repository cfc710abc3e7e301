namespace ZenviRen.Data
{
    /// <summary>
    /// A shop's restocks: the price of each restock of a day ("0/0/50/100", the last one for any
    /// later restock), how many a day may be made and in which money they are paid.
    /// </summary>
    public class ShopData
    {
        public string RefreshPrice;
        public int RefreshMaxCount;
        public string RefreshMoneyType;
    }
}
