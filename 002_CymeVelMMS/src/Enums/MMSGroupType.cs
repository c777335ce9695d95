/*
 * Kinds of music groups; the XML text "Recent" reads and writes RecentlyPlayed.
 */
using System.Xml.Serialization;

namespace CymeVel.MMS.Enums
{
    public enum MMSGroupType
    {
        Unknown,
        Artists,
        Albums,
        Stations,
        Playlists,
        Scenes,
        Songs,

        [XmlEnum("Recent")]
        RecentlyPlayed
    }
}
