/*
 * Field part of MAPlaylistAssistant, holding one PlaylistController reference.
 */
using DarkTonic.MasterAudio;

namespace Melvezo
{
    public partial class MAPlaylistAssistant
    {
        PlaylistController listController;
    }
}
