namespace CymeVel.MMS
{
    public static class MMSConsts
    {
        /// <summary>
        /// Code page number as a string, used where text encoding is named.
        /// </summary>
        public const string UTF8Encoding = "65001";

        // The supported Xml modes, which is used mostly to return lists to us
        public const string XMLModeLists = "Lists";

        // Default port to communicate on, we usually get this from discovery section
        public const int DefaultMMSPort = 5004;
        // Default timeout is 16 seconds, large lists can take a long time to return
        public const int DefaultTimeout = 16000;
    }
}
