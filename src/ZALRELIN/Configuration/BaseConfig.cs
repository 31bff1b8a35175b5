using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The program's settings, read once from ZALRELIN.ini beside the assembly. A "[Name]" line opens
    /// a section, a "key=value" line sets a value in it, and lines starting with ';' or '#' are
    /// comments. A key the file lacks takes the default written here.
    /// </summary>
    public class BaseConfig
    {
        static readonly object syncRoot = new object();
        static BaseConfig instance;
        readonly Dictionary<string, Section> sections = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);

        public BaseConfig(string fileName)
        {
            Drivers = Add("Drivers", new DriversSection());
            System = Add("System", new SystemSection());
            Transfer = Add("Transfer", new TransferSection());
            WorkingDirectory = Add("WorkingDirectory", new WorkingDirectorySection());
            Converter = Add("Converter", new ConverterSection());
            Servers = Add("Servers", new ServersSection());
            Adb = Add("Adb", new AdbSection());

            if (!File.Exists(fileName))
                return;
            Section section = GetSection(string.Empty);
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }
                int index = line.IndexOf('=');
                if (index > 0)
                    section.values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        public static BaseConfig Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null)
                        instance = new BaseConfig(Path.Combine(AppPath, "ZALRELIN.ini"));
                    return instance;
                }
            }
        }

        /// <summary>
        /// The folder that holds the program's assemblies.
        /// </summary>
        public static string AppPath
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>
        /// The program's own data folder in the user's local application data.
        /// </summary>
        public static string MyAppDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZALRELIN"); }
        }

        public DriversSection Drivers { get; private set; }

        public SystemSection System { get; private set; }

        public TransferSection Transfer { get; private set; }

        public WorkingDirectorySection WorkingDirectory { get; private set; }

        public ConverterSection Converter { get; private set; }

        public ServersSection Servers { get; private set; }

        public AdbSection Adb { get; private set; }

        /// <summary>
        /// The named section; one the file lacks is empty, so every read gives its default.
        /// </summary>
        public Section GetSection(string name)
        {
            Section section;
            if (!sections.TryGetValue(name, out section))
                section = Add(name, new Section());
            return section;
        }

        T Add<T>(string name, T section) where T : Section
        {
            sections[name] = section;
            return section;
        }

        public class Section
        {
            internal readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public string ReadValue(string key, string defaultValue)
            {
                string value;
                return values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public class DriversSection : Section
        {
            public string DriversPath
            {
                get { return ReadValue("DriversPath", Path.Combine(MyAppDataPath, "Drivers")); }
            }

            /// <summary>
            /// The zip, in DriversPath, of the generic Android USB (ADB) driver.
            /// </summary>
            public string GeneralAndroidUSBDriverFileName
            {
                get { return ReadValue("GeneralAndroidUSBDriverFileName", "adb.zip"); }
            }

            /// <summary>
            /// Whether a phone reached over Wi-Fi without adb is driven through the MGA daemon port.
            /// </summary>
            public bool WiFiUseMGA
            {
                get { return bool.Parse(ReadValue("WiFiUseMGA", "false")); }
            }
        }

        public class SystemSection : Section
        {
            /// <summary>
            /// Passwords tried, in this order, on the driver archives.
            /// </summary>
            public string DefaultEncryptKey
            {
                get { return ReadValue("DefaultEncryptKey", string.Empty); }
            }

            public string GeneralEncryptKey
            {
                get { return ReadValue("GeneralEncryptKey", string.Empty); }
            }

            public string ProductId
            {
                get { return ReadValue("ProductId", string.Empty); }
            }
        }

        public class TransferSection : Section
        {
            /// <summary>
            /// How many content types a transfer moves at once.
            /// </summary>
            public int MultiTypeParallelism
            {
                get { return int.Parse(ReadValue("MultiTypeParallelism", "3")); }
            }
        }

        /// <summary>
        /// The working folders; each lies under RootPath unless the file names it.
        /// </summary>
        public class WorkingDirectorySection : Section
        {
            public string RootPath
            {
                get { return ReadValue("RootPath", MyAppDataPath); }
            }

            public string FileCachePath
            {
                get { return Folder("FileCachePath", "FileCache"); }
            }

            public string TransferCachePath
            {
                get { return Folder("TransferCachePath", "TransferCache"); }
            }

            public string iOSCachePath
            {
                get { return Folder("iOSCachePath", "iOSCache"); }
            }

            public string DefaultIOSBackupFolder
            {
                get { return Folder("DefaultIOSBackupFolder", "Backup"); }
            }

            public string LastIOSBackupCacheFolder
            {
                get { return Folder("LastIOSBackupCacheFolder", "LastBackupCache"); }
            }

            public string DefaultIOSRestoreFolder
            {
                get { return Folder("DefaultIOSRestoreFolder", "Restore"); }
            }

            public string iCloudBackupFolder
            {
                get { return Folder("iCloudBackupFolder", "iCloudBackup"); }
            }

            /// <summary>
            /// The signed-in iCloud user's folder; empty when none is set.
            /// </summary>
            public string iCloudCurrUserFolder
            {
                get { return ReadValue("iCloudCurrUserFolder", string.Empty); }
            }

            string Folder(string key, string name)
            {
                return ReadValue(key, Path.Combine(RootPath, name));
            }
        }

        public class ConverterSection : Section
        {
            public string OutputDir
            {
                get { return ReadValue("OutputDir", Path.Combine(MyAppDataPath, "Converted")); }
            }
        }

        /// <summary>
        /// The adb and fastboot programs run, and the adb server on 127.0.0.1 that the program talks to.
        /// </summary>
        public class AdbSection : Section
        {
            public string AdbPath
            {
                get { return ReadValue("AdbPath", "adb"); }
            }

            public string FastbootPath
            {
                get { return ReadValue("FastbootPath", "fastboot"); }
            }

            public int ServerPort
            {
                get { return int.Parse(ReadValue("ServerPort", "5037")); }
            }

            /// <summary>
            /// How often, in milliseconds, the device manager asks adb which phones it has.
            /// </summary>
            public int PollInterval
            {
                get { return int.Parse(ReadValue("PollInterval", "3000")); }
            }
        }

        /// <summary>
        /// Hosts (a name, or name:port) of the web services the program calls.
        /// </summary>
        public class ServersSection : Section
        {
            /// <summary>
            /// Driver look-up and driver downloads.
            /// </summary>
            public string DriversHost
            {
                get { return ReadValue("DriversHost", "drivers.example"); }
            }

            /// <summary>
            /// The cloud driver service: driver lists and driver uploads.
            /// </summary>
            public string CloudApiHost
            {
                get { return ReadValue("CloudApiHost", "cloud-api.example"); }
            }

            /// <summary>
            /// Reports of cloud driver downloads and installs.
            /// </summary>
            public string DriverApiHost
            {
                get { return ReadValue("DriverApiHost", "driver-api.example"); }
            }

            /// <summary>
            /// Connect reports and the device catalogue.
            /// </summary>
            public string ConnectApiHost
            {
                get { return ReadValue("ConnectApiHost", "connect-api.example"); }
            }

            /// <summary>
            /// The iCloud sign-in service (and its codes by SMS): a URL root, scheme and host, as
            /// the iCloud services are reached over https.
            /// </summary>
            public string iCloudLoginUrl
            {
                get { return ReadValue("iCloudLoginUrl", "https://idmsa.example"); }
            }

            /// <summary>
            /// The iCloud account service: account login and logout, trusted devices and
            /// verification codes; a URL root. The account's data services are named in its
            /// answer to the login.
            /// </summary>
            public string iCloudSetupUrl
            {
                get { return ReadValue("iCloudSetupUrl", "https://setup.example"); }
            }

            /// <summary>
            /// The settings file of the iCloud requests (its requestParms); a full URL.
            /// </summary>
            public string iCloudConfigUrl
            {
                get { return ReadValue("iCloudConfigUrl", "https://config.example/DataBase2013/icloudservicesettings.json"); }
            }
        }
    }
}
