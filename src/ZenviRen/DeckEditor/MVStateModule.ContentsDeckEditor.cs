using System;
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The lab arena's deck screen, with its queue; it shows the decks of the type asked for.
    /// </summary>
    static partial void CreateContentsDeckEditorStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        var editor = new ZenviRen.DeckEditor.ContentsDeckEditorModule();
        modules.Add(editor);
        modules.Add(new ZenviRen.LabArenaPVPQueueModule());
        var toEditor = msg as SwitchToContentsDeckEditor;
        onEntered = () => editor.Initialize(toEditor == null ? default(ZenviRen.DeckEditor.DeckType) : toEditor.DeckType);
    }
}
