using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves one song into the destination's music, converted when the destination does not play
    /// its format and ConvertOnDemand is set.
    /// </summary>
    public class MusicItemTransferTask : PlayableMediaItemTransferTask
    {
        public MusicItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IAudio sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Music, options)
        {
        }

        public bool Transfer(bool inTransaction, Dictionary<string, IPlayableMedia> skipDuplicateDict, ref int duplicatedCount)
        {
            StartWorking();
            IPlayableMedia source = this.SourceMedia;
            IMusicManager destManager = destDevice.MusicManager;
            if (source.Size == 0)
            {
                this.ErrorText = WUL.Localization.ML.GetText("INF_Transfer_Error_File", "Music.Size == 0 Error file!");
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

            IAudio music = destManager.Musics.Add(destFileName);
            this.DestMedia = music;
            return music != null && TransferMedia(source, music, source.FileName, destFileName, destManager.EncodeParams, needConvert, inTransaction);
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
