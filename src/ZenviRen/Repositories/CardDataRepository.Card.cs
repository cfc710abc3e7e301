using EvtaRel;

namespace ZenviRen.Repositories
{
    public partial class CardDataRepository
    {
        /// <summary>
        /// The card of that name, from its row (whose CardData is null for an unknown name).
        /// </summary>
        public Card CreateCard(string name)
        {
            return new Card(GetCardData(name));
        }
    }
}
