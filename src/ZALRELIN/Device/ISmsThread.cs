/*
 * Carries a loaded flag and count to SmsThreadChangedLoadedEventHandler handlers; the constructor
 * alone sets both, and they are exposed read-only.
 */
using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public delegate void SmsThreadChangedLoadedEventHandler(object sender, SmsThreadChangedLoadedEventArgs e);

    public class SmsThreadChangedLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// For example, (true, 12) yields Loaded true and LoadedCount 12.
        /// </summary>
        public SmsThreadChangedLoadedEventArgs(bool loaded, int loadedCount)
        {
            this.loaded = loaded;
            this.loadedCount = loadedCount;
        }

        public bool Loaded => this.loaded;

        public int LoadedCount => this.loadedCount;

        private bool loaded;
        private int loadedCount;
    }
}
