/*
 * Contract for a socket that connects to a host and port and sends text commands. Incoming data
 * arrives through DataReceived, and connect, disconnect, reconnect attempts and lost connections
 * are reported through events.
 */
using System;
using System.Threading.Tasks;
using CymeVel.MMS.Models;

namespace CymeVel.MMS.Interfaces
{
    public interface IAutoReconnectSocket : IDisposable
    {
        event EventHandler<DataReceivedEventArgs> DataReceived;
        event EventHandler Connected;
        event EventHandler<DisconnectedEventArgs> Disconnected;
        event EventHandler Reconnecting;
        event EventHandler ConnectionLost;

        bool IsConnected { get; }
        Task<bool> Connect(string host, int port);

        Task Disconnect();

        Task<bool> Send(string command);
    }
}
