/*
 * Contract for an mDNS scan that returns the local devices found within scanTime.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    public interface IMDnsService
    {
        Task<List<LocalDevice>> DiscoverDevices(int scanTime);
    }
}
