/*
 * Client sound enums: UI cue names, playlists with None first, and sound source types; no values
 * are explicit, so each number is its position.
 */
using EvtaRel;

namespace ZenviRen.Sound {
    /// <summary>
    /// UISound has no None member, so its default value 0 is Buy.
    /// </summary>
    public enum UISound {
        Buy,
        Cancel,
        CheckboxDown,
        CheckboxUp,
        Click,
        Confirm,
        Drag,
        MoneyCount,
        Popup,
    }
    /// <summary>
    /// None is 0, so an unset Playlist field holds None, not MainMenu.
    /// </summary>
    public enum Playlist {
        None,
        MainMenu,
        CombatDefault,
        Alert,
        Winning,
        Losing,
        CampaignScene,
        OriginalComicsScene,
        WorldMap,
        Victory,
        Defeat,
        CardGeneration,
        CardUpgrade,
        CardUpgradeWaitingLoop,
        DeckEditor,
        Shop,
        RandomBoxIntro,
        RandomBoxLoop,
        RandomBoxWaitingLoop,
    }

    public enum SoundType {
        Particle,
        ParticleLoop,
        Timeline,
        TimelinePlaylist
    }
}
