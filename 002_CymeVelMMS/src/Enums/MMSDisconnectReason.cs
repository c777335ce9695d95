namespace CymeVel.MMS.Enums
{
    /// <summary>
    /// Why a connection ended.
    /// </summary>
    public enum MMSDisconnectReason
    {
        Client,         // The client requested the disconnection
        NoDataReceived, // There was no data received from the server for the timeout period
        DataReceivingFailure, // We get an exception while receiving data
        /// <summary>
        /// The disconnect was part of an automatic reconnect.
        /// </summary>
        AutoReconnect,
    }
}
