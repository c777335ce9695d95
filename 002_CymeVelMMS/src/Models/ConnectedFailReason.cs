namespace CymeVel.MMS.Models
{
    /// <summary>
    /// Why a connect attempt failed. NotFailed marks success.
    /// </summary>
    public enum ConnectedFailReason
    {
        NoResponse,                 // The command timed out
        BadResponse,                // The command got a crazy response
        MissingData,                // The command data is incorrect not populting the object
        MinimumVersionNotMet,       // We didnt meet the minimum MMS version required
        UnsupportedDevice,          // When SourceCount or ZoneCount are zero it means MMS connection is not to a device we can use, we need valid source/zone counts to be supportive
        NotFailed,                  // Default flag to let us know it did not fail
    }
}
