/*
 * Copies one app document file from a source device into an app document item on a destination
 * device. Transfer creates the destination file entry and copies the source's metadata into it
 * when the entry supports assignment. It then uploads the content through a Put task, and
 * OnPutCompleted forwards that task's completion to FireCompleted. Outside a transaction the
 * upload runs at once; inside one, only progress reporting is attached and the task is left for
 * the transaction to run.
 */
using System.ComponentModel;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    public class AppDocumentFileTransferTask : ContentItemTransferTask
    {
        public AppDocumentFileTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            IAppDocumentFile sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.AppDocuments, options)
        {
            // The task is named after the source file name.
            this.Name = sourceItem.FileName;
        }

        public bool Transfer(IAppDocumentItem destAppItem, bool inTransaction)
        {
            bool result = false;

            IAppDocumentFile soucreAppDocumentFile = (IAppDocumentFile)this.SourceFile;
            string srcFilePath = soucreAppDocumentFile.Path;

            // The new destination entry is created with the source file's path.
            IAppDocumentFile destAppDocumentFile = destAppItem.Documents.AddFile(srcFilePath);

            IMobileAssignable assignable = destAppDocumentFile as IMobileAssignable;
            if (assignable != null)
            {
                assignable.Assign(soucreAppDocumentFile);
            }

            if (!inTransaction)
            {
                Step = ContentItemTransferStep.Uploading;
            }
            // The provider reads the content from the source file.
            DeviceFileProvider provider = new DeviceFileProvider(soucreAppDocumentFile, false);
            // OnPutCompleted is passed as the completion callback of the upload.
            curTask = destAppDocumentFile.Put(provider, OnPutCompleted, null);

            if (curTask != null)
            {
                // Inside a transaction the upload is not executed here, so result keeps its
                // initial value; the progress handler updates Step and progress when the task runs
                // later.
                if (inTransaction)
                {
                    curTask.ProgressChanged += this.OnUploadProgress;
                }
                else
                {
                    // Runs the upload synchronously with weight 1 and returns whether it
                    // succeeded.
                    result = ExecuteTask(curTask, 1);
                }
                curTask = null;
            }
            return result;
        }

        private void OnUploadProgress(object sender, ProgressChangedEventArgs e)
        {
            Step = ContentItemTransferStep.Uploading;
            ReportStepProgress(e);
        }

        // after upload completed
        private void OnPutCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.FireCompleted(e);
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.AppDocumentManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.AppDocumentManager; }
        }

        #region properties
        public IAppDocumentFile SourceFile
        {
            get { return (IAppDocumentFile)sourceItem; }
        }

        public IAppDocumentFile DestFile
        {
            get { return (IAppDocumentFile)destItem; }
            set { destItem = value; }
        }



        #endregion
    }
}
