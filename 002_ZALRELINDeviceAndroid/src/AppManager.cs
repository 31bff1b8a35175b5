using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The apps of the phone. Their list is not served by the app on the phone, so it cannot be
    /// read here: asking for it throws NotSupportedException. Apps come as APKs.
    /// </summary>
    class AppManager : IAppManager
    {
        private static readonly string[] supportFileExtensions = { "apk" };

        private readonly AndroidDevice device;

        public AppManager(AndroidDevice device)
        {
            this.device = device;
        }

        public IAppItemList Applications
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Over adb an APK from anywhere installs.
        /// </summary>
        public bool IsAllowUnMarketInstall
        {
            get { return device.Connection.IsSupportADB; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// Apps are not converted.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Insert | MediaCapacitability.Delete; }
        }

        /// <summary>
        /// Nothing is kept to reset.
        /// </summary>
        internal void Reset()
        {
        }

        internal void MarkDirty()
        {
        }
    }
}
