/*
 * Filter kinds for music queries: artist, album, genre, composer, playlist and title.
 */
namespace CymeVel.MMS.Enums
{
    public enum MMSMusicFilterType
    {
        Artist,
        Album,
        Genre,
        Composer,
        Playlist,
        Title,
    }
}
