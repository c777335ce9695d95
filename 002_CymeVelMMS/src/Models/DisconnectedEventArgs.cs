/*
 * Event data carrying the reason for a disconnect, fixed when the object is constructed.
 */
using System;
using CymeVel.MMS.Enums;

namespace CymeVel.MMS.Models
{
    public class DisconnectedEventArgs : EventArgs
    {
        public DisconnectedEventArgs(MMSDisconnectReason reason)
        {
            DisconnectReason = reason;
        }

        public MMSDisconnectReason DisconnectReason { get; private set; }
    }
}
