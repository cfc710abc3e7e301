/*
 * Main-menu button kinds and a four-way display State, whose default value 0 is Show.
 */
using UnityEngine;

namespace ZenviRen.UI.MainMenu {
    public enum ButtonType {
        Mission,
        Battle,
        DeckEditor,
        Community,
        Shop,
    }

    public enum State {
        Show,
        Mini,
        Hide,
        Non,
    }
}
