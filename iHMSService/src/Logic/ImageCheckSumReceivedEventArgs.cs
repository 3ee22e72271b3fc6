/*
 * Event data carrying a 16-bit Crc value, set once in the constructor.
 */
using System;

namespace iHMSService.Logic
{
    public class ImageCheckSumReceivedEventArgs : EventArgs
    {
        public ImageCheckSumReceivedEventArgs(ushort crc)
        {
            Crc = crc;
        }

        public ushort Crc { get; private set; }
    }
}
