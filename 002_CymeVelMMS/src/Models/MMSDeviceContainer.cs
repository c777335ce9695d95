/*
 * Pairs a device with a ConnectedFailReason; the empty and one-argument constructors leave
 * FailReason at the enum's default value.
 */
namespace CymeVel.MMS.Models
{
    public class MMSDeviceContainer
    {
        public MMSDeviceContainer()
        {
        }

        public MMSDeviceContainer(MMSDevice device)
        {
            Device = device;
        }

        public MMSDeviceContainer(MMSDevice device, ConnectedFailReason failReason)
        {
            Device = device;
            FailReason = failReason;
        }

        public MMSDevice Device { get; set; }
        public ConnectedFailReason FailReason { get; set; }
    }
}
