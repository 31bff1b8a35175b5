using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Names the steps a backup reports besides its progress.
    /// </summary>
    public class BackupEventArgs : EventArgs
    {
        public enum ProgressStep
        {
            /// <summary>
            /// The backup folder's drive lacks space; the step's value is the space needed.
            /// </summary>
            InsufficientFreeDisk
        }
    }
}
