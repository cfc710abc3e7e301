/*
 * Immutable bundle of a player number, a slot and a character that targeting filters use as the
 * reference point for selection.
 */
using EvtaRel;

namespace EvtaRel.Duel
{
    public class SourceInfo
    {
        public readonly PlayerNo PlayerNo;
        public readonly Slot Slot;
        public readonly Character Character;

        public SourceInfo(PlayerNo playerNo, Slot slot, Character character)
        {
            this.PlayerNo = playerNo;
            this.Slot = slot;
            this.Character = character;
        }
    }
}
