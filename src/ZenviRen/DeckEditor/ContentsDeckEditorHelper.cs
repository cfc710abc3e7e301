namespace ZenviRen.DeckEditor
{
    /// <summary>
    /// The editor settings of a content's own deck (the lab arena's, the roulette's): the deck
    /// shown and saved, and the saved filter and sort keys, are those of its deck type.
    /// </summary>
    public class ContentsDeckEditorHelper : DeckEditorHelper
    {
        readonly DeckType deckType;

        public ContentsDeckEditorHelper(DeckType deckType)
        {
            this.deckType = deckType;
        }

        public override DeckType DeckType
        {
            get { return deckType; }
        }
    }
}
