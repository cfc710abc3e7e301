/*
 * Declares the fixed set of money kinds as registered EnumImpl values, each raw value equal to its
 * field name.
 */
namespace EvtaRel
{
    /// <summary>
    /// The kinds of money a user holds: currencies, card particles by rarity, tickets and mode
    /// points.
    /// </summary>
    public class MoneyType : EnumImpl<MoneyType>
    {
        /// <summary>
        /// Field order becomes the order of Values, so it fixes the numeric JSON form: 0 reads as
        /// Gold and 1 as Gem. Inserting a field shifts every later number.
        /// </summary>
        public static readonly MoneyType Gold = new MoneyType("Gold");
        public static readonly MoneyType Gem = new MoneyType("Gem");
        public static readonly MoneyType CommonParticle = new MoneyType("CommonParticle");
        public static readonly MoneyType UncommonParticle = new MoneyType("UncommonParticle");
        public static readonly MoneyType RareParticle = new MoneyType("RareParticle");
        public static readonly MoneyType EpicParticle = new MoneyType("EpicParticle");
        public static readonly MoneyType InstantCompleteTicket = new MoneyType("InstantCompleteTicket");
        public static readonly MoneyType InfinityEntranceTicket = new MoneyType("InfinityEntranceTicket");
        public static readonly MoneyType Arena = new MoneyType("Arena");
        public static readonly MoneyType RChallenge = new MoneyType("RChallenge");
        public static readonly MoneyType SpecialMission = new MoneyType("SpecialMission");
        public static readonly MoneyType Trial = new MoneyType("Trial");

        /// <summary>
        /// This constructor is private, yet FromRawValue still reaches it by reflection to build
        /// unregistered kinds from unknown names.
        /// </summary>
        private MoneyType(string name)
            : base(name)
        {
        }
    }
}
