// Stand-in for the computer's Apple mobile device support (the iTunes install): this host has
// none, so its version is 0.0 unless the [iPhone] iTunesVersion setting names one.
using System;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.IOS.Protocols
{
    public static class AppleMobileDevice
    {
        public static Version iTunesVersion
        {
            get { return Version.Parse(BaseConfig.Instance.GetSection("iPhone").ReadValue("iTunesVersion", "0.0")); }
        }
    }
}
