using System;
using System.Collections.Generic;

namespace EvtaRel.Duel
{
    /// <summary>
    /// How a scripted recruit places its character: stat overrides, flags to set, and whether it
    /// enters at once (IsQuickRecruit) or after a notice countdown.
    /// </summary>
    public class RecruitOption : ICloneable
    {
        public int? Hp;
        public int? BaseAtk;
        public string Tag;
        public bool IsQuickRecruit;
        public WaveOrder WaveOrder;
        public List<CharacterFlag> FlagList;

        public object Clone()
        {
            var clone = (RecruitOption)MemberwiseClone();
            clone.FlagList = FlagList == null ? null : new List<CharacterFlag>(FlagList);
            return clone;
        }
    }

    /// <summary>
    /// One enemy of a wave: the card, its level, where it may appear, the notice countdown before it
    /// enters, and its recruit option.
    /// </summary>
    public class WaveDeckData : ICloneable
    {
        public string Name;
        public int Level = 1;
        public int Notice;
        public List<SlotEnum> SlotList;
        public RecruitOption Option;

        public object Clone()
        {
            var clone = (WaveDeckData)MemberwiseClone();
            clone.SlotList = SlotList == null ? null : new List<SlotEnum>(SlotList);
            clone.Option = Option == null ? null : (RecruitOption)Option.Clone();
            return clone;
        }
    }
}
