using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The transfers of a media item kept as a local file: Get copies the file at path into a
    /// consumer, in a task that fails when the item has no file.
    /// </summary>
    public class FileMediaHelper
    {
        private readonly string fileName;
        private readonly string path;
        private readonly string mimeType;

        public FileMediaHelper(string fileName, string path, string mimeType)
        {
            this.fileName = fileName;
            this.path = path;
            this.mimeType = mimeType;
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask("Get " + fileName, delegate(AsyncTask t)
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    Loger.Error("FileMediaHelper.Get: no file for " + fileName + " (" + mimeType + ")");
                    return false;
                }
                using (Stream source = File.OpenRead(path))
                using (Stream target = storage.OpenWrite())
                {
                    source.CopyTo(target);
                }
                return true;
            }, completed, userState);
            task.Start();
            return task;
        }
    }
}
