using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An app on the phone the program works with, from the settings: Current, the app of the
    /// packet protocol, in [Daemon]; MGA, the one for phones reached over Wi-Fi without adb, in
    /// [MGA]. PackageName is its package, ListenPort the phone port its sessions are opened on,
    /// Version the version the program goes with and ApkPath the APK that brings it (none when
    /// empty).
    /// </summary>
    class DaemonConfig
    {
        public static readonly DaemonConfig Current = new DaemonConfig("Daemon", "6000");

        public static readonly DaemonConfig MGA = new DaemonConfig("MGA", "6100");

        private readonly string section;
        private readonly string defaultPort;

        private DaemonConfig(string section, string defaultPort)
        {
            this.section = section;
            this.defaultPort = defaultPort;
        }

        public string PackageName
        {
            get { return Read("PackageName", "com.zalrelin." + section.ToLowerInvariant()); }
        }

        public int ListenPort
        {
            get { return int.Parse(Read("ListenPort", defaultPort)); }
        }

        public string Version
        {
            get { return Read("Version", string.Empty); }
        }

        public string ApkPath
        {
            get { return Read("ApkPath", string.Empty); }
        }

        private string Read(string key, string defaultValue)
        {
            return BaseConfig.Instance.GetSection(section).ReadValue(key, defaultValue);
        }
    }
}
