using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the songs.
    /// </summary>
    public class MusicTransferTask : MediaListTransferTask
    {
        public MusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Music, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_MUSIC", "Music");
        }

        public MusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.MusicManager.Musics;
        }

        protected internal override IPlayableMedia Add(IPlayableMedia source, string destFileName)
        {
            return destDevice.MusicManager.Musics.Add(destFileName);
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.MusicManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.MusicManager; }
        }
    }
}
