namespace EvtaRel
{
    /// <summary>
    /// A card's name as the server knows it. Card names come from data, so no value is declared
    /// here and every name is made through EnumImpl&lt;CardName&gt;.FromRawValue.
    /// </summary>
    public class CardName : EnumImpl<CardName>
    {
        private CardName(string name)
            : base(name)
        {
        }
    }

    /// <summary>
    /// A leader's name, made through EnumImpl&lt;LeaderName&gt;.FromRawValue like CardName.
    /// </summary>
    public class LeaderName : EnumImpl<LeaderName>
    {
        private LeaderName(string name)
            : base(name)
        {
        }
    }
}
