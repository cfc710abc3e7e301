/*
 * Gives the plain deck editor state one scene module that works through the default deck editor
 * helper.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateDeckEditorStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.DeckEditor.DeckEditorSceneModule(new ZenviRen.DeckEditor.DeckEditorHelper()));
    }
}
