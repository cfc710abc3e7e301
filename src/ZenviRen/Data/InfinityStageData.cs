using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Data
{
    /// <summary>
    /// A floor of infinity mode: up to three opponent cards already on the field (a null slot
    /// takes a random one, a null level 1), how many the AI recruits at once, and the AI's recruit
    /// options by card.
    /// </summary>
    public class InfinityStageData : StageDataBase
    {
        public class RecruitOptionData
        {
            public string CardName;
            public RecruitOption Option;
        }

        public string StartingCardName1;
        public SlotEnum? StartingCardSlot1;
        public int? StartingCardHp1;
        public int? StartingCardAtk1;
        public int? StartingCardLevel1;

        public string StartingCardName2;
        public SlotEnum? StartingCardSlot2;
        public int? StartingCardHp2;
        public int? StartingCardAtk2;
        public int? StartingCardLevel2;

        public string StartingCardName3;
        public SlotEnum? StartingCardSlot3;
        public int? StartingCardHp3;
        public int? StartingCardAtk3;
        public int? StartingCardLevel3;

        public int SummonMultipleCount;
        /// <summary>
        /// The script played as the floor's duel starts; none shows the battlefield at once.
        /// </summary>
        public string IntroScript;
        public Dictionary<string, RecruitOptionData> RecruitOptions = new Dictionary<string, RecruitOptionData>();
    }
}
