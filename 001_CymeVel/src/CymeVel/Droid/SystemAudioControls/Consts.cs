/*
 * Shared constants for the system audio controls: intent action strings scoped under one package
 * prefix, a NotSet value of -1, the notification id, and the tags that name the media session and
 * the Wi-Fi lock.
 */
namespace CymeVel.Droid.SystemAudioControls
{
    public static class Consts
    {
        public const string ActionPlay = "com.elnorex.cymevel.action.PLAY";
        public const string ActionPause = "com.elnorex.cymevel.action.PAUSE";
        public const string ActionStop = "com.elnorex.cymevel.action.STOP";
        public const string ActionTogglePlayback = "com.elnorex.cymevel.action.TOGGLEPLAYBACK";
        public const string ActionNext = "com.elnorex.cymevel.action.NEXT";
        public const string ActionPrevious = "com.elnorex.cymevel.action.PREVIOUS";
        public const string ActionDeleteNotification = "com.elnorex.cymevel.action.DELETE_NOTIFICATION";
        public const int NotSet = -1;
        public const int NotificationId = 1;
        public const string MediaSessionTag = "CymeVel_AudioControls";
        public const string WifiLockTag = "CymeVel_WiFi_lock";
    }
}
