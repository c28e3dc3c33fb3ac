// Stand-in for the Plugin.DeviceInfo package (not served): the device's identity, answered with
// this machine's values.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public string Platform => RuntimeInformation.OSDescription;

        public string Id => Environment.MachineName;

        /// <summary>
        /// Manufacturer answers the processor architecture here; the real plugin names the device
        /// maker.
        /// </summary>
        public string Manufacturer => RuntimeInformation.OSArchitecture.ToString();

        public string DeviceName => Environment.MachineName;

        public string Model => RuntimeInformation.FrameworkDescription;

        public string AppVersion => (Assembly.GetEntryAssembly() ?? typeof(CrossDeviceInfo).Assembly).GetName().Version.ToString();

        public string Version => Environment.OSVersion.VersionString;
    }
}
