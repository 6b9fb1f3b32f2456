// Stand-in for Xam.Plugin.DeviceInfo: only the members that CalvaLia calls.
using System;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        // The id of this machine, as Android gives the id of the device.
        public string Id => Environment.MachineName;
    }
}
