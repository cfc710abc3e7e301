using System;
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The lab arena's deck screen, with its queue; it edits the deck of the type asked for.
    /// </summary>
    static partial void CreateContentsDeckEditorStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        var editor = new ZenviRen.DeckEditor.ContentsDeckEditorModule();
        var toEditor = msg as SwitchToContentsDeckEditor;
        var deckType = toEditor == null ? default(ZenviRen.DeckEditor.DeckType) : toEditor.DeckType;
        modules.Add(editor);
        modules.Add(new ZenviRen.DeckEditor.DeckEditorSceneModule(new ZenviRen.DeckEditor.ContentsDeckEditorHelper(deckType)));
        modules.Add(new ZenviRen.LabArenaPVPQueueModule());
        onEntered = () => editor.Initialize(deckType);
    }
}
