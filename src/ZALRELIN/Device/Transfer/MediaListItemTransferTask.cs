using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves one song, recording or voicemail into the destination's list of its kind (its
    /// MediaListTransferTask's), converted when the destination does not play its format and
    /// ConvertOnDemand is set.
    /// </summary>
    public class MediaListItemTransferTask : PlayableMediaItemTransferTask
    {
        private readonly MediaListTransferTask owner;

        public MediaListItemTransferTask(MediaListTransferTask owner, IPlayableMedia sourceItem)
            : base(owner.SourceDevice, owner.DestDevice, sourceItem, owner.ContentType, owner.Options)
        {
            this.owner = owner;
        }

        public bool Transfer(bool inTransaction, Dictionary<string, IPlayableMedia> skipDuplicateDict, ref int duplicatedCount)
        {
            StartWorking();
            IPlayableMedia source = this.SourceMedia;
            IMediaCapacitability destManager = (IMediaCapacitability)DestContentManager;
            if (source.Size == 0)
            {
                this.ErrorText = WUL.Localization.ML.GetText("INF_Transfer_Error_File", contentType + ".Size == 0 Error file!");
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

            IPlayableMedia media = owner.Add(source, destFileName);
            this.DestMedia = media;
            return media != null && TransferMedia(source, media, source.FileName, destFileName, destManager.EncodeParams, needConvert, inTransaction);
        }

        public override IMobileResManager SourceContentManager
        {
            get { return owner.SourceContentManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return owner.DestContentManager; }
        }
    }
}
