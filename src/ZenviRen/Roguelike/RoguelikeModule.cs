using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// 로그라이크 모드: 한 판(챕터들, 사용자 상태)을 듀얼 사이에도 유지한다. Whole-run module:
    /// the roguelike screen and the roguelike duel both read it.
    /// </summary>
    public class RoguelikeModule : Module
    {
        /// <summary>
        /// A run is this many chapters; the last ends with the main boss.
        /// </summary>
        private const int ChapterCount = 3;
        private const int CandidateCount = 3;

        [Injection]
        private MVStateModule stateModule;

        private EventChapter currentChapter;
        private int chapterIndex;
        private ShuffledDispensor<PowerUpBase> powerUpDispensor;
        private NonUniformDice<CardRarity> cardRarityDice;

        public RoguelikeUserStatus UserStatus { get; private set; }

        /// <summary>
        /// A reset or a first entry starts a run; coming back from a duel (won) moves past its page.
        /// </summary>
        [Handler]
        private void OnHandle(MVStateModule.SwitchToRoguelike msg)
        {
            if (msg.IsReset || UserStatus == null)
            {
                StartRun();
            }
            else if (stateModule.CurrentState == MVStateModule.State.Duel)
            {
                SetupNextEventPage();
            }
        }

        private void StartRun()
        {
            var starterDeck = DB.InitialDeckDataRepository.Get("StarterDeck");
            var deckInfo = new DeckInfo(starterDeck.Name, starterDeck.LeaderCard, starterDeck.Cards.Select(x => new CardInfo(x, 1)).ToList());
            UserStatus = new RoguelikeUserStatus(this, deckInfo, CommonConstants.GetOrDefault("LeaderHpDefault", 1000));

            powerUpDispensor = new ShuffledDispensor<PowerUpBase>(RoguelikeDataRepository.GetPowerUpDataList().Select(CreatePowerUp).ToList());
            cardRarityDice = null;
            chapterIndex = 0;
            StartChapter();
        }

        private void StartChapter()
        {
            currentChapter = new EventChapter(chapterIndex == ChapterCount - 1, powerUpDispensor);
            currentChapter.SetupNextPage();
        }

        private static PowerUpBase CreatePowerUp(PowerUpData data)
        {
            switch (data.PowerUpID)
            {
                case "0": return new PowerUp_0(data);
                case "A1": return new PowerUp_A1(data);
                case "A2": return new PowerUp_A2(data);
                case "B": return new PowerUp_B(data);
                case "C1": return new PowerUp_C1(data);
                case "D": return new PowerUp_D(data);
                case "E": return new PowerUp_E(data);
                default: throw new System.ArgumentException("Unknown power-up: " + data.PowerUpID);
            }
        }

        public EventPage GetCurrentEventPage()
        {
            return currentChapter.GetCurrentPage();
        }

        /// <summary>
        /// After the boss page the next chapter begins; after the last chapter a new run.
        /// </summary>
        public void SetupNextEventPage()
        {
            if (!currentChapter.IsCleared())
            {
                currentChapter.SetupNextPage();
            }
            else if (++chapterIndex < ChapterCount)
            {
                StartChapter();
            }
            else
            {
                StartRun();
            }
        }

        /// <summary>
        /// The cut chosen on the page before the current one, or null on a chapter's first page.
        /// </summary>
        public EventCut FindLastEventCut()
        {
            EventPage lastPage = currentChapter.FindLastPage();
            return lastPage == null ? null : lastPage.SelectedEventCut;
        }

        public void SetCardRarityDice(NonUniformDice<CardRarity> rarityDice)
        {
            cardRarityDice = rarityDice;
        }

        /// <summary>
        /// Different non-leader cards offered for the deck: any card alike, or, with a rarity dice
        /// set, a card of the rarity it rolls.
        /// </summary>
        public string[] GetRevisableCardNames()
        {
            List<CardData> pool = CardDataRepository.GetAllCard()
                .Where(x => x.cardType != CardType.LeaderCard && x.progress == Progress.Completed)
                .ToList();
            var names = new List<string>();
            while (names.Count < CandidateCount && pool.Count > 0)
            {
                List<CardData> picks = pool;
                if (cardRarityDice != null)
                {
                    CardRarity rarity = cardRarityDice.Roll();
                    if (pool.Any(x => x.rarity == rarity))
                        picks = pool.Where(x => x.rarity == rarity).ToList();
                }

                CardData card = picks[UnityEngine.Random.Range(0, picks.Count)];
                pool.Remove(card);
                names.Add(card.name);
            }
            return names.ToArray();
        }
    }
}
