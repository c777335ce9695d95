/*
 * Lists identifiers for user-interface events, each pinned to a fixed integer value rather than a
 * sequential default.
 */
namespace CymeVel.MMS.Models
{
    public enum MMSUiEventId
    {
        AddFavorite = 32768,
        AddScene = 9437184,
        CreateNewPlaylist = 131074,
        TitleAddedToPlaylist = 131082
    }
}
