using System.IO;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// A file attached to an iCloud note: DownloadURL while it is on the service, Path once
    /// downloaded.
    /// </summary>
    class NoteAttachment : BaseIOSNoteAttachment<BaseIOSNoteAttachmentRecord>
    {
        public NoteAttachment(int id, string fileName, string downloadUrl, long size)
        {
            Record.id = id;
            Record.FileName = fileName;
            Record.Title = Path.GetFileNameWithoutExtension(fileName);
            Record.Extension = Path.GetExtension(fileName).TrimStart('.');
            Record.MimeType = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(Record.Extension);
            Record.MediaType = ZALRELIN.Common.MediaTypeHelper.MediaTypeByFileName(fileName);
            DownloadURL = downloadUrl;
            Size = size;
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string FileName
        {
            get { return Record.FileName; }
        }

        public string DownloadURL { get; set; }

        public long Size { get; private set; }

        public string LocalPath
        {
            get { return Record.Path; }
            set { Record.Path = value; }
        }
    }
}
