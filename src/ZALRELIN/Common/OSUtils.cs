using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Facts about the operating system the program runs on.
    /// </summary>
    public static class OSUtils
    {
        /// <summary>
        /// True when the program runs on an Android phone (the OTG host case). A program that plays
        /// the phone's part elsewhere (its tests) sets it.
        /// </summary>
        public static bool IsAndroid { get; set; } = OperatingSystem.IsAndroid();

        public static OSPlatform OSType
        {
            get
            {
                if (OperatingSystem.IsAndroid())
                    return OSPlatform.Create("ANDROID");
                if (OperatingSystem.IsWindows())
                    return OSPlatform.Windows;
                if (OperatingSystem.IsMacOS())
                    return OSPlatform.OSX;
                return OSPlatform.Linux;
            }
        }

        public static Version OSVersion
        {
            get { return Environment.OSVersion.Version; }
        }

        public static OSBits OSBits
        {
            get { return Environment.Is64BitOperatingSystem ? OSBits.Bit64 : OSBits.Bit32; }
        }

        /// <summary>
        /// The code the driver service files drivers under: the OS version's major and minor
        /// numbers, two digits each, then its bits, e.g. 10.0 64-bit gives 100064 and 6.1 32-bit
        /// gives 60132.
        /// </summary>
        public static int GetCloudDriverOSInfo()
        {
            return OSVersion.Major * 10000 + OSVersion.Minor * 100 + (int)OSBits;
        }
    }
}
