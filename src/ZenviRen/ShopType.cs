/*
 * Holds the shop tab names as string constants, so code passes and compares tabs through one
 * shared constant instead of a typed literal.
 */
namespace ZenviRen
{
    /// <summary>
    /// The shop's tabs, by the name the shop data and SwitchToShop use.
    /// </summary>
    public static class ShopType
    {
        /// <summary>
        /// Every value is spelled exactly like its constant's name, case included, and has to stay
        /// equal to the tab name the shop data holds.
        /// </summary>
        public const string Arena = "Arena";
        public const string CardPack = "CardPack";
        public const string Challenge = "Challenge";
        public const string DailyOffer = "DailyOffer";
        public const string DevOnly = "DevOnly";
        public const string GemRecharge = "GemRecharge";
        public const string GoldRecharge = "GoldRecharge";
        public const string MonthlyPackage = "MonthlyPackage";
        public const string NewArrivals = "NewArrivals";
        public const string NewSpecialOffer = "NewSpecialOffer";
        public const string Package = "Package";
        public const string PersonalChest = "PersonalChest";
        public const string PremiumCardDeal = "PremiumCardDeal";
        public const string RChallenge = "RChallenge";
        public const string SpecialCardDeal = "SpecialCardDeal";
        public const string SpecialOffer = "SpecialOffer";
        public const string SpecialOps = "SpecialOps";
        public const string Trial = "Trial";
        public const string Tutorial = "Tutorial";
    }
}
