/*
 * Copies one wallpaper from a source device into the destination device's wallpaper settings.
 * Transfer builds a file name from the source title and extension and rejects empty sources. It
 * then makes the name unique against the destination list, adds the destination entry and hands
 * the copy to TransferMedia.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WUL.Localization;


namespace ZALRELIN.Device.Transfer
{
    public class WallpaperItemTransferTask : FileMediaItemTransferTask
    {
        public WallpaperItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            IWallpaper sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Wallpaper, options)
        {

        }

        /// <summary>
        /// Raises the name each time an existing file collides with it. The list is scanned again
        /// after each change until no entry matches the name.
        /// </summary>
        private string CheckDestMusicExistModifyFilename(IWallpaperList destlist, IWallpaper sourceMedia, string fileName)
        {
            string toFileName = fileName;

            // The name comparison is ordinal and case-sensitive; a null list leaves the name
            // unchanged.
            if (destlist != null)
            {
                bool changed = true;
                while (changed)
                {
                    changed = false;
                    foreach (IWallpaper music in destlist)
                    {
                        if (string.Equals(music.FileName, toFileName))
                        {
                            toFileName = TransferUtils.AutoIncreaceFileName(toFileName);
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return toFileName;
        }

        public bool Transfer(bool inTransaction, Dictionary<string, bool> skipDuplicateDict,
            ref int duplicatedCount)
        {
            base.StartWorking();

            bool result = false;

            IWallpaperSetting souManager = sourceDevice.Settings.WallpapaperSetting;
            IWallpaperSetting destManager = destDevice.Settings.WallpapaperSetting;

            IWallpaper sourceMedia = this.SourceMedia;
            // The source path passed to TransferMedia is the media's FileName, which the renaming
            // below does not change.
            string sourceFilePath = sourceMedia.FileName;

            string fileNameWithoutDot = sourceMedia.FileName;
            string extension = sourceMedia.Extension;
            // When the media reports no extension, it is taken from its path instead.
            if (string.IsNullOrEmpty(extension))
            {
                extension = UnixPath.GetExtensionWithoutDot(sourceMedia.Path);
            }
            // The destination name is rebuilt from the title and extension, replacing the FileName
            // assigned above, and characters invalid in file names become '_'.
            fileNameWithoutDot = UnixPath.CombineExtension(sourceMedia.Title, extension);
            fileNameWithoutDot = PathUtils.ReplaceFileNameInvalidChars(fileNameWithoutDot, '_');

            // A zero-size source is an error: the task is marked failed, completion fires with
            // false and nothing is added to the destination.
            if (sourceMedia != null && sourceMedia.Size == 0)
            {
                this.ErrorText = ML.GetText("INF_Transfer_Error_File", "Error file!");
                Step = ContentItemTransferStep.Failure;
                FireCompleted(false);
                return false;
            }

            bool transferAsChild = false;

            // The name is made unique before Add so the new entry does not share a file name with
            // an existing wallpaper.
            fileNameWithoutDot = CheckDestMusicExistModifyFilename(
                destManager.Items, sourceMedia, fileNameWithoutDot);
            // The new entry is also stored as DestMedia; if Add returns null, nothing is copied
            // and the method returns false.
            IFileMedia destMedia = this.DestMedia = destManager.Items.Add(fileNameWithoutDot, sourceMedia.Type);

            if (destMedia != null)
            {
                // transfer media file
                result = this.TransferMedia(sourceMedia, destMedia, sourceFilePath, fileNameWithoutDot,
                    null, transferAsChild, inTransaction);

            }
            return result;
        }

        public IWallpaper SourceMedia
        {
            get { return (IWallpaper)sourceItem; }
        }

        /// <summary>
        /// Both content managers are the devices' wallpaper settings.
        /// </summary>
        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.Settings.WallpapaperSetting; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.Settings.WallpapaperSetting; }
        }
    }
}
