namespace CymeVel.MMS.Models
{
    // These hold all the methods of device discovery that we have implemented
    public enum DiscoveryType
    {
        // When a PlatinumConnect is paired with the device this method often provides an immediate match
        Owned,
        // When a consequence of being on the same IP range often can discover the device immediately
        SameIp,
        // Last and almost always the slowest it will scan for the device to pick it up on the network
        mDNS,
    }
}
