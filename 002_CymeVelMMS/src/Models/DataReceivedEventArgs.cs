/*
 * Event data carrying a byte buffer and a separate count, so the count need not equal Data.Length.
 */
using System;

namespace CymeVel.MMS.Models
{
    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs(byte[] data, int length)
        {
            Data = data;
            Length = length;
        }

        public byte[] Data { get; private set; }
        public int Length { get; private set; }
    }
}
