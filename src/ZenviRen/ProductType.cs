/*
 * Product kinds numbered None = 0 through PersonalChest = 11; an unset value reads as None.
 */
namespace ZenviRen
{
    /// <summary>
    /// 商品の種類
    /// </summary>
    public enum ProductType
    {
        None,
        Card,
        Deck,
        Leader,
        RandomBox,
        Money,
        Package,
        Exp,
        CardPack,
        Subscription,
        Cash,
        PersonalChest,
    }
}
