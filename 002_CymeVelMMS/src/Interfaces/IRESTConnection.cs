/*
 * Contract for talking to a device over REST. It is initialized with an MMSDevice, sends commands
 * or MRAD commands, switches zone or instance and reads typed properties. Batches of property
 * changes and active-zone changes are raised as events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    public interface IRESTConnection
    {
        event EventHandler<IList<MMSPropertyChanged>> PropertiesChanged;
        event EventHandler<string> ActiveZoneChanged;

        void Initialize(MMSDevice device);

        Task<bool> Send(MMSCommand command, params object[] args);

        Task<bool> SendToMRAD(MMSCommand command, params object[] args);

        Task ChangeZone(string zoneName);

        Task ChangeInstance(string instanceName);
        T GetProperty<T>(string key);

        string GetCurrentZone { get; }
        string GetActiveZone();
    }
}
