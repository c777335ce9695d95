using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CymeVel.MMS.Enums;
using CymeVel.MMS.Interfaces;
using CymeVel.MMS.Models;
using Serilog.MMS;

namespace CymeVel.MMS
{
    /// <summary>
    /// Wraps a TCP socket that is replaced by a fresh one after every disconnect or connect
    /// timeout, because a closed socket cannot be reused.
    /// </summary>
    public class AutoReconnectSocket : IAutoReconnectSocket
    {
        private const int BufferSize = 2048;
        private string _host;
        private Serilog.ILogger _logger;
        private int _port = -1;
        private DisposableSocket _socket;
        private object _syncObj = new object();

        /// <summary>
        /// Milliseconds. Bounds the connect wait and becomes each socket's send and receive
        /// timeout, but only for sockets created after it is set.
        /// </summary>
        public int Timeout { get; set; } = 16000;

        public AutoReconnectSocket(Serilog.ILogger logger)
        {
            _logger = logger;
            RecreateSocket();
        }

        public event EventHandler<DataReceivedEventArgs> DataReceived;

        public event EventHandler Connected;

        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public event EventHandler Reconnecting;

        public event EventHandler ConnectionLost;

        public bool IsConnected
        {
            get
            {
                lock (_syncObj)
                {
                    return _socket.Connected;
                }
            }
        }

        public async Task<bool> Connect(string host, int port)
        {
            return await Task.Run(() =>
            {
                lock (_syncObj)
                {
                    // The lock is reentrant, so the nested lock inside IsConnected does not block
                    // here.
                    if (IsConnected)
                    {
                        _logger.InContext(nameof(Connect)).Debug("Already connected");
                        return true;
                    }

                    _host = host;
                    _port = port;
                    var monitor = new AutoResetEvent(false);

                    // The connect runs on another task and signals the event when it ends, whether
                    // it succeeded or failed; the wait below lasts at most Timeout.
                    TryConnectAsynchronously(monitor);
                    WaitForConnection(monitor);

                    StartReceivingDataIfConnected();

                    _logger.InContext(nameof(Connect)).Information("Socket.Connect({0}, {1}) result = {2}", host, port, IsConnected);
                    return IsConnected;
                }
            });
        }

        public async Task Disconnect()
        {
            await Disconnect(_socket, MMSDisconnectReason.Client);
        }

        public async Task<bool> Send(string command)
        {
            // Sending while disconnected first tries to reconnect to the last host. It returns
            // false if that fails.
            if (!IsConnected && !await TryReconnect())
            {
                return false;
            }

            _logger.InContext(nameof(Send)).Verbose("--> {0}", command);
            return await Task.Run(() =>
            {
                try
                {
                    lock (_syncObj)
                    {
                        var buffer = Encoding.UTF8.GetBytes(command);
                        // This counts as success only when every encoded byte was accepted in one
                        // call.
                        return _socket.Send(buffer) == buffer.Length;
                    }
                }
                catch (Exception exception)
                {
                    _logger.InContext(nameof(Send)).Error(exception, "Exception while sending message: {0}", command);
                }

                return false;
            });
        }

        /// <summary>
        /// The disconnect finishes after this returns, so callers cannot wait for it. The fresh
        /// socket the disconnect leaves is closed too.
        /// </summary>
        public async void Dispose()
        {
            await Disconnect();
            _socket.Close();
        }

        protected async Task Disconnect(DisposableSocket socket, MMSDisconnectReason reason)
        {
            await Task.Run(() =>
            {
                lock (_syncObj)
                {
                    try
                    {
                        // The finally below still replaces the current socket on this early return,
                        // and the socket is closed so its handle is released. Only ConnectionLost
                        // is raised here, not Disconnected.
                        if (socket.IsDisposed || !socket.Connected)
                        {
                            _logger.InContext(nameof(Disconnect)).Debug("Already disconnected");
                            socket.Close();
                            RaiseEvent(ConnectionLost);
                            return;
                        }

                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                    }
                    catch (Exception exception)
                    {
                        _logger.InContext(nameof(Disconnect)).Error(exception, "Exception while disconnecting");
                    }
                    finally
                    {
                        // The current socket is always replaced, so the next Connect starts from an
                        // unused socket even if Shutdown or Close threw. A socket already replaced
                        // leaves the newer one alone.
                        if (socket == _socket)
                        {
                            RecreateSocket();
                        }
                    }

                    _logger.InContext(nameof(Disconnect)).Debug("Socket disconnected");
                    RaiseEvent(Disconnected, new DisconnectedEventArgs(reason));
                }
            });
        }

        /// <summary>
        /// Handles reconnect (and disconnect) of the socket when a timeout occurs.
        /// A normal Socket will go faulty in case of a timeout; this method wraps
        /// the socket and replaces it every time a timeout occurs.
        /// </summary>
        protected void RecreateSocket()
        {
            lock (_syncObj)
            {
                if (_socket != null)
                {
                    // This only flags the old socket, so receive callbacks still pending on it
                    // stop without touching it.
                    _socket.IsDisposed = true;
                }

                _socket = new DisposableSocket
                {
                    SendTimeout = Timeout,
                    ReceiveTimeout = Timeout
                };
            }
        }

        protected async Task<bool> TryReconnect()
        {
            _logger.InContext(nameof(TryReconnect)).Information("Trying to reconnect");
            // A live connection is dropped first, with the Reconnecting reason. Without a host
            // from an earlier Connect, there is nothing to reconnect to.
            if (IsConnected)
            {
                await Disconnect(_socket, MMSDisconnectReason.AutoReconnect);
            }

            if (!string.IsNullOrEmpty(_host))
            {
                RaiseEvent(Reconnecting);
                return await Connect(_host, _port);
            }

            return false;
        }

        #region UIThreadWrapper

        /// <summary>
        /// Handlers run on the raising thread, often a pool thread. From Connect and Disconnect
        /// they also run while _syncObj is held.
        /// </summary>
        private void RaiseEvent(EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        private void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> eventHandler, TEventArgs args)
        {
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        #endregion UIThreadWrapper

        #region Receiving data

        private void RaiseDataReceived(DataReceivedEventArgs args)
        {
            _logger.InContext(nameof(RaiseDataReceived)).Verbose(Encoding.UTF8.GetString(args.Data, 0, args.Length));
            RaiseEvent(DataReceived, args);
        }

        private void TryConnectAsynchronously(AutoResetEvent monitor)
        {
            // Taken now, so a replacement made after the wait timed out is never connected here.
            var socket = _socket;
            Task.Run(() =>
            {
                try
                {
                    if (!socket.Connected)
                    {
                        socket.Connect(_host, _port);
                    }
                }
                catch (Exception exception)
                {
                    _logger.InContext(nameof(TryConnectAsynchronously)).Error(exception, "Exception while connecting to {0}:{1}", _host, _port);
                }
                finally
                {
                    monitor.Set();
                }
            });
        }

        private void WaitForConnection(AutoResetEvent monitor)
        {
            // On timeout, closing abandons the pending connect; a socket whose connect failed
            // cannot connect again. The replacement socket is unconnected, so Connect returns false.
            if (!monitor.WaitOne(Timeout) || !_socket.Connected)
            {
                _logger.InContext(nameof(WaitForConnection)).Warning("Connection with {0}:{1} failed or timed-out", _host, _port);
                try
                {
                    // Wrap in locks as socket.Close() is/can be called in multiple threads, which is not allowed (yet apparently not implemented as such)
                    lock (_syncObj)
                    {
                        _socket.Close();
                    }
                }
                catch (Exception exception)
                {
                    _logger.InContext(nameof(WaitForConnection)).Error(exception, "Exception while closing socket {0}:{1}", _host, _port);
                }
                finally
                {
                    // Always recreate socket after closing, as its closed and no longer usable.
                    RecreateSocket();
                }
            }
        }

        private async void StartReceivingData(DisposableSocket socket)
        {
            try
            {
                lock (_syncObj)
                {
                    // The socket may have been replaced since this receive was scheduled.
                    if (socket.IsDisposed)
                    {
                        return;
                    }

                    // A new buffer for each receive keeps data already handed to DataReceived
                    // handlers from being overwritten by the next read.
                    var buffer = new byte[BufferSize];
                    socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnDataReceived, new AsyncSocketOperation(socket, buffer));
                }
            }
            catch (Exception exception)
            {
                _logger.InContext(nameof(StartReceivingData)).Error(exception, "Exception while receiving data from socket");
                // Passing this socket rather than _socket means a socket already replaced only
                // raises ConnectionLost.
                await Disconnect(socket, MMSDisconnectReason.DataReceivingFailure);
            }
        }

        private async void OnDataReceived(IAsyncResult result)
        {
            var operation = result.AsyncState as AsyncSocketOperation;

            try
            {
                var length = 0;

                lock (_syncObj)
                {
                    // A callback for a replaced socket is dropped without EndReceive.
                    if (operation.Socket.IsDisposed)
                    {
                        return;
                    }

                    // A receive timeout or reset surfaces here as an exception and ends in a
                    // disconnect with the DataReceivingFailure reason.
                    length = operation.Socket.EndReceive(result);
                }

                // Zero bytes means the peer closed the connection.
                if (length > 0)
                {
                    RaiseDataReceived(new DataReceivedEventArgs(operation.Data, length));
                    // The next receive is posted only after handlers return, so chunks arrive in
                    // order, one at a time. A chunk can hold part of a message or several
                    // messages.
                    StartReceivingData(operation.Socket);
                }
                else
                {
                    _logger.InContext(nameof(OnDataReceived)).Warning("Received 0 bytes from socket");
                    await Disconnect(operation.Socket, MMSDisconnectReason.NoDataReceived);
                }
            }
            catch (Exception exception)
            {
                _logger.InContext(nameof(OnDataReceived)).Error(exception, "Exception while receiving data from socket");
                await Disconnect(operation.Socket, MMSDisconnectReason.DataReceivingFailure);
            }
        }

        private void StartReceivingDataIfConnected()
        {
            if (IsConnected)
            {
                _logger.InContext(nameof(StartReceivingDataIfConnected)).Information("Connected with {0}:{1}", _host, _port);
                RaiseEvent(Connected);
                StartReceivingData(_socket);
            }
            else
            {
                _logger.InContext(nameof(StartReceivingDataIfConnected)).Warning("Could not connect with {0}:{1}", _host, _port);
            }
        }

        #endregion Receiving data

        /// <summary>
        /// IsDisposed is a plain flag set by RecreateSocket. Setting it does not dispose the
        /// socket.
        /// </summary>
        protected class DisposableSocket : Socket
        {
            public DisposableSocket()
                : base(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
            }

            public bool IsDisposed { get; set; }
        }

        /// <summary>
        /// Keeps each receive tied to the socket it started on, not whatever _socket is by the time
        /// the callback runs.
        /// </summary>
        private class AsyncSocketOperation
        {
            public AsyncSocketOperation(DisposableSocket socket, byte[] data)
            {
                Socket = socket;
                Data = data;
            }

            public DisposableSocket Socket { get; }

            public byte[] Data { get; }
        }
    }
}
