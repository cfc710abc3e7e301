using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// 로그라이크 한 판의 사용자 상태: 덱, 리더 Hp, 얻은 파워업
    /// </summary>
    public class RoguelikeUserStatus
    {
        private readonly RoguelikeModule roguelikeModule;
        private readonly List<PowerUpBase> powerUpList = new List<PowerUpBase>();

        public DeckInfo DeckInfo { get; private set; }
        public int Hp { get; private set; }
        public int MaxHp { get; private set; }

        public RoguelikeUserStatus(RoguelikeModule roguelikeModule_, DeckInfo deckInfo, int maxHp)
        {
            roguelikeModule = roguelikeModule_;
            DeckInfo = deckInfo;
            MaxHp = maxHp;
            Hp = maxHp;
        }

        /// <summary>
        /// Kept between 0 and MaxHp.
        /// </summary>
        public void SetHp(int hp)
        {
            Hp = System.Math.Max(0, System.Math.Min(hp, MaxHp));
        }

        public bool IsRecoverable()
        {
            return Hp < MaxHp;
        }

        /// <summary>
        /// The revise popup shows and replaces a whole deck of Deck.MaxCardCount cards.
        /// </summary>
        public bool IsRevisable()
        {
            return DeckInfo.Cards.Count >= Deck.MaxCardCount;
        }

        public void ReplaceCard(int index, string cardName)
        {
            DeckInfo.Cards[index] = new CardInfo(cardName, 1);
        }

        public void AddPowerUp(PowerUpBase powerUp)
        {
            powerUpList.Add(powerUp);
        }

        public string GetPowerUpListString()
        {
            return string.Join("\n", powerUpList.Select(x => x.AliasName));
        }

        /// <summary>
        /// Runs the power-ups whose condition holds in the duel (null outside one).
        /// </summary>
        public void ProcessPowerUp(DuelModule duelModule)
        {
            var powers = new List<IPower>();
            foreach (PowerUpBase powerUp in powerUpList.ToArray())
            {
                if (powerUp.CheckCondition(duelModule))
                    powers.AddRange(powerUp.CreatePowers());
            }

            if (powers.Count > 0)
                ProcessPowers(powers.ToArray());
        }

        /// <summary>
        /// Each power-up held may edit the list first (Chain); then every power left runs in order.
        /// </summary>
        public void ProcessPowers(IPower[] powers)
        {
            var powerList = new LinkedList<IPower>(powers);
            foreach (PowerUpBase powerUp in powerUpList)
                powerUp.Chain(ref powerList);

            foreach (IPower power in powerList)
                power.Process(roguelikeModule);
        }
    }
}
