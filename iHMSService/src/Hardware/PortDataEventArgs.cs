/*
 * Wraps a byte array as event data. Listeners can read Data, but only the constructor sets it.
 */
using System;

namespace iHMSService.Hardware
{
    public class PortDataEventArgs : EventArgs
    {
        public PortDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
