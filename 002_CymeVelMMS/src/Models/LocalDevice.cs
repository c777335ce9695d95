/*
 * Plain settable record of a device's id, name, IP address and port.
 */
namespace CymeVel.MMS.Models
{
    public class LocalDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }

    }
}
