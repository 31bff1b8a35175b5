using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Settings of the program's side of the phone's sessions ([Android]).
    /// </summary>
    static class AndroidConfiger
    {
        /// <summary>
        /// The local port a phone's command session is forwarded from; 0 (the default) lets adb
        /// choose a free one.
        /// </summary>
        public static int StartupPort
        {
            get { return int.Parse(BaseConfig.Instance.GetSection("Android").ReadValue("StartupPort", "0")); }
        }
    }
}
