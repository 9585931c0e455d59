// Stand-in for the native device-identifier bridge (Device.DeviceIdentifier): a fixed identifier of this
// machine, the same on every start, so the purchase save it encrypts reads back.
using System;

namespace Device
{
    public static class DeviceIdentifier
    {
        public static string GetIdentifier()
        {
            return "standin-" + Environment.MachineName;
        }
    }
}
