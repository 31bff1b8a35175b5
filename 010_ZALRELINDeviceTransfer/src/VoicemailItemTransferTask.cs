using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves one voicemail, with its caller and state, into the destination's voicemails,
    /// converted when the destination does not play its format and ConvertOnDemand is set.
    /// </summary>
    public class VoicemailItemTransferTask : PlayableMediaItemTransferTask
    {
        public VoicemailItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IVoicemail sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Voicemail, options)
        {
        }

        public bool Transfer(bool inTransaction, Dictionary<string, IPlayableMedia> skipDuplicateDict, ref int duplicatedCount)
        {
            StartWorking();
            IPlayableMedia source = this.SourceMedia;
            IVoicemailManager destManager = destDevice.VoicemailManager;
            if (source.Size == 0)
            {
                this.ErrorText = WUL.Localization.ML.GetText("INF_Transfer_Error_File", "Voicemail.Size == 0 Error file!");
                this.Step = ContentItemTransferStep.Failure;
                FireCompleted(false);
                return false;
            }

            string extension = string.IsNullOrEmpty(source.Extension) ? System.IO.UnixPath.GetExtensionWithoutDot(source.Path) : source.Extension;
            string destFileName = System.IO.PathUtils.ReplaceFileNameInvalidChars(source.FileName, '_');
            bool needConvert = !destManager.IsSupportFileExtension(extension);
            if (needConvert)
            {
                if (this.ConvertOnDemand)
                {
                    destFileName = System.IO.UnixPath.ChangeExtension(destFileName, destManager.EncodeParams.FormatExt);
                }
                else if (destManager.IsDenyNotSupported())
                {
                    this.ErrorText = WUL.Localization.ML.GetText("INF_PhoneTransferMain_NotSupportCopy", "data not Support");
                    this.Step = ContentItemTransferStep.Failure;
                    FireCompleted(false);
                    return false;
                }
                else
                {
                    needConvert = false;
                }
            }

            if (skipDuplicateDict != null && skipDuplicateDict.ContainsKey(MakeSkipDuplicateKey(destDevice, string.Empty, destFileName, source.Size, needConvert)))
            {
                duplicatedCount++;
                FireCompleted(true);
                return true;
            }

            IVoicemail voicemail = (IVoicemail)source;
            IVoicemail message = destManager.Voicemails.Add(destFileName, voicemail.Number, voicemail.AddedTime, voicemail.Duration, voicemail.State);
            this.DestMedia = message;
            return message != null && TransferMedia(source, message, source.FileName, destFileName, destManager.EncodeParams, needConvert, inTransaction);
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
