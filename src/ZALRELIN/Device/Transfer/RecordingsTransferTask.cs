using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the voice recordings.
    /// </summary>
    public class RecordingsTransferTask : MediaListTransferTask
    {
        public RecordingsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Recordings, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_RECORDINGS", "Recordings");
        }

        public RecordingsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.RecordingManager.Recordings;
        }

        protected internal override IPlayableMedia Add(IPlayableMedia source, string destFileName)
        {
            return destDevice.RecordingManager.Recordings.Add(destFileName);
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.RecordingManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.RecordingManager; }
        }
    }
}
