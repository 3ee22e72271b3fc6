/*
 * Event data naming the device a DeviceFound event reports; the constructor sets it once.
 */
using iHMSService.Devices;
using System;

namespace iHMSService.Logic
{
    public class DeviceFoundEventArgs : EventArgs
    {
        public DeviceFoundEventArgs(DefaultDevice device)
        {
            Device = device;
        }

        public DefaultDevice Device { get; private set; }
    }
}
