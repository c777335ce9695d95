/*
 * Names the property keys that polling stores in the RESTConnection cache, and groups them so
 * callers can check for related changes together.
 */
namespace CymeVel.MMS 
{
    public static class RestConsts
    {
        public const string MediaArtChangedKey = "MediaArtChanged";
        public const string NowPlayingGuidKey = "NowPlayingGuid";
        public const string MetaData2Key = "MetaData2";
        public const string MetaData3Key = "MetaData3";
        public const string MetaData4Key = "MetaData4";
        public const string IP4ListKey = "IP4List";
        public const string InstanceNameKey = "InstanceName";
        public const string PlayStateKey = "PlayState";
        /// <summary>
        /// The same literal that RESTConnection.IsMrad looks up to decide MRAD mode.
        /// </summary>
        public const string MRADServerKey = "MRADServer";
        public const string MradZonesKey = "MradZones";
        public const string MCSInstanceKey = "MCSInstance";
        public const string GainModeKey = "GainMode";
        /// <summary>
        /// A number, not a key name, unlike the constants around it.
        /// </summary>
        public const int PlayingState = 3;
        public const string TrackDurationKey = "TrackDuration";
        public const string TrackTimeKey = "TrackTime";
        public const string VolumeKey = "Volume";
        public const string MuteKey = "Mute";
        public const string SkipNextAvailableKey = "SkipNextAvailable";
        public const string SkipPrevAvailableKey = "SkipPrevAvailable";
        public const string PlayPauseAvailableKey = "PlayPauseAvailable";
        public const string iOSAirplayStatusProperty = "AirplayState";

        /// <summary>
        /// Holds every key above except MCSInstanceKey, 19 in all.
        /// </summary>
        public static readonly string[] MMSProperties =
        {
            MediaArtChangedKey, NowPlayingGuidKey, MetaData2Key, MetaData3Key, MetaData4Key, IP4ListKey,
            InstanceNameKey, PlayStateKey, MRADServerKey, MradZonesKey, GainModeKey, TrackDurationKey, TrackTimeKey,
            VolumeKey, MuteKey, SkipNextAvailableKey, SkipPrevAvailableKey, PlayPauseAvailableKey, iOSAirplayStatusProperty
        };
        /// <summary>
        /// Holds only the three metadata keys.
        /// </summary>
        public static readonly string[] MetadataProperties =
        {
            MetaData2Key, MetaData3Key, MetaData4Key
        };

        /// <summary>
        /// Unlike the iOS group, this one adds track time and the three availability flags; iOS
        /// keeps those flags in iOSOtherUpdatingProperties.
        /// </summary>
        public static readonly string[] PlayingStateAndroidProperties =
            {PlayStateKey, TrackTimeKey, SkipNextAvailableKey, SkipPrevAvailableKey, PlayPauseAvailableKey};

        public static readonly string[] PlayingStateiOSProperties =
          { PlayStateKey };

        /// <summary>
        /// Holds the keys whose change can affect the cover: art, now-playing GUID, instance name
        /// and address list.
        /// </summary>
        public static readonly string[] CoverProperties =
        {
            MediaArtChangedKey, NowPlayingGuidKey, InstanceNameKey, IP4ListKey
        };

        /// <summary>
        /// Holds the two keys that together give the playback position and length.
        /// </summary>
        public static readonly string[] ProgressProperties = {TrackTimeKey, TrackDurationKey};

        public static readonly string[] iOSOtherUpdatingProperties = {SkipNextAvailableKey, SkipPrevAvailableKey, PlayPauseAvailableKey};

        public static readonly string[] iOSAirplayStatusProperties =
          { iOSAirplayStatusProperty };



    }
}
