/*
 * Slot message carrying the recruited card, its HP and appear data, plus a sound flag that
 * defaults to true.
 */
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.Presentation
{
    public class RecruitCharacterMessage : SlotMessageBase
    {
        public CardDesc CardToRecruit;
        public int Hp;
        public bool PlaySound = true;
        public CharacterAppear PresentationData;
    }
}
