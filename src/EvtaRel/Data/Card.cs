/*
 * Card classification enums: CardType has four card kinds, and AbilityTag labels an ability, with
 * None as value 0 and so the default.
 */
namespace EvtaRel.Data {
    public enum CardType {
        MeleeCharacterCard,
        RangeCharacterCard,
        EventCard,
        LeaderCard,
    }

    public enum AbilityTag {
        None,
        AttackOnEntered,
        MultiAttackOnEntered,
        AttackOnTurnEnded,
        AbilityOnTurnEnded,
        DenialOnEntered,
        MultiDenialOnEntered,
        Etc,
        AttackOnKnockOut,
        AbilityOnKnockOut,
        EnhanceCharacter,
        CallReinforcement,
        Transform,
    }
}
