using System;
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The deck type the contents deck editor last opened, which a switch back to the state (the
    /// lab arena's line cancelled) opens again.
    /// </summary>
    static ZenviRen.DeckEditor.DeckType contentsDeckType;

    /// <summary>
    /// The lab arena's and the roulette's deck screen; it edits the deck of the type asked for.
    /// </summary>
    static partial void CreateContentsDeckEditorStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        var editor = new ZenviRen.DeckEditor.ContentsDeckEditorModule();
        var toEditor = msg as SwitchToContentsDeckEditor;
        var deckType = toEditor == null ? contentsDeckType : toEditor.DeckType;
        contentsDeckType = deckType;
        modules.Add(editor);
        modules.Add(new ZenviRen.DeckEditor.DeckEditorSceneModule(new ZenviRen.DeckEditor.ContentsDeckEditorHelper(deckType)));
        onEntered = () => editor.Initialize(deckType);
    }
}
