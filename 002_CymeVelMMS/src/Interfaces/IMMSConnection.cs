/*
 * Contract for a connection to an MMS device. After Connect with a host and port, callers send
 * commands, which report success as a bool, or make requests that return an MMSResponse. The MRAD
 * overloads send to the MRAD device instead of the default one. Incoming traffic surfaces through
 * events: parsed events as MMSEvent, and raw XML and UI XML as strings. Flags such as
 * IsStatusReceived and IsMradStatusReceived track what has arrived so far.
 */
using System;
using System.Threading.Tasks;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    public interface IMMSConnection : IDisposable
    {
        event EventHandler<MMSEvent> EventReceived;
        event EventHandler Connected;
        event EventHandler<DisconnectedEventArgs> Disconnected;
        event EventHandler ConnectionLost;
        event EventHandler StatusReceived;

        /// Called when we get a status message about the mrad server connection
        event EventHandler MradStatusReceived;
        event EventHandler<string> MradZoneChanged;
        event EventHandler<string> XmlReceived;
        event EventHandler<string> UiXmlReceived;

        DateTime ConnectedSince { get; }
        int Timeout { get; set; }
        bool IsConnected { get; }
        bool IsStatusReceived { get; }
        bool IsMradStatusReceived { get; }
        bool IsJustConnected { get; }
        string AmplifierName { get; }
        string ActiveInstance { get; }
        string ActiveInstanceFQN { get; }
        string ActiveInstanceMRADSource { get; }
        string ActiveSource { get; }
        string ActiveZone { get; }


        Task<bool> Connect(string host, int port);

        Task Disconnect();

        Task<bool> Send(string command, params object[] args);

        Task<bool> Send(MMSCommand command, params object[] args);

        /// <summary>
        /// Unlike Send, this takes one already-built parameter string rather than an args array.
        /// </summary>
        Task<bool> SendPreformatted(MMSCommand command, string parameter);

        Task<MMSResponse> Request(string request, params object[] args);

        Task<MMSResponse> Request(MMSRequest request, params object[] args);

        /// <summary>
        /// sends a command to the MRAD device instead of the DAD device (what we normally send to)
        /// </summary>
        /// <param name="command"></param>
        /// <returns>true if command sent</returns>
        Task<bool> SendToMRAD(string command, params object[] args);
        Task<bool> SendToMRAD(MMSCommand command, params object[] args);

        Task<MMSResponse> RequestFromMRAD(string request, params object[] args);
        Task<MMSResponse> RequestFromMRAD(MMSRequest request, params object[] args);

        /// <summary>
        /// GetProperty reads a typed value for a named instance and key. GetInstanceProperty takes
        /// only a key, with no instance argument.
        /// </summary>
        T GetProperty<T>(string instance, string key);
        T GetInstanceProperty<T>(string key);
    }
}
