using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the voicemails, each with its caller and state; the destination's list of them is
    /// what is saved at the end.
    /// </summary>
    public class VoicemailTransferTask : MediaListTransferTask
    {
        public VoicemailTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Voicemail, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_VOICEMAIL", "Voicemail");
            this.sourceReadSync = sourceDevice.VoicemailManager.Voicemails;
        }

        public VoicemailTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override ICollection ListOf(IMobileDevice device)
        {
            return device.VoicemailManager.Voicemails;
        }

        protected override IMobileSync DestFlush
        {
            get { return destDevice.VoicemailManager.Voicemails; }
        }

        protected internal override IPlayableMedia Add(IPlayableMedia source, string destFileName)
        {
            IVoicemail voicemail = (IVoicemail)source;
            return destDevice.VoicemailManager.Voicemails.Add(destFileName, voicemail.Number, voicemail.AddedTime, voicemail.Duration, voicemail.State);
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.VoicemailManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.VoicemailManager; }
        }
    }
}
