using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A media file on the phone over its record, reached through the device's file manager (a
    /// Local one, a copy cached on this computer, is read from its path). The
    /// media of a list are saved by their list, so the item has no save of its own and no
    /// thumbnail.
    /// </summary>
    abstract class FileMedia<R> : DataItem<R>, IFileMedia, IThumbnailMedia where R : FileMediaRecord, new()
    {
        protected FileMedia()
        {
        }

        protected FileMedia(R record)
            : base(record)
        {
        }

        /// <summary>
        /// A new file: its title is its name without the extension.
        /// </summary>
        protected FileMedia(string fileName)
        {
            Record.Path = fileName;
            Record.Title = UnixPath.GetFileNameWithoutExtension(fileName);
            Record.AddedTime = Record.ModifiedTime = DateTime.Now;
        }

        public abstract FileManager FileManager { get; }

        public string Path
        {
            get { return Record.Path; }
        }

        public string FileName
        {
            get { return UnixPath.GetFileName(Path); }
        }

        public string Extension
        {
            get { return UnixPath.GetExtensionWithoutDot(Path); }
        }

        public string MimeType
        {
            get { return MimeTypes.MimeTypeByExtension(Extension); }
        }

        public StoreMedium StoreMedium { get; set; }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.CanAll; }
        }

        public MediaType MediaType
        {
            get { return Record.MediaType; }
            set { Record.MediaType = value; }
        }

        public long Size
        {
            get { return Record.Size; }
            set { Record.Size = value; }
        }

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.AddedTime; }
            set { Record.AddedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.ModifiedTime; }
            set { Record.ModifiedTime = value; }
        }

        /// <summary>
        /// Added or changed and not yet saved.
        /// </summary>
        public bool HasChange
        {
            get { return (ItemState & (DataItemState.Added | DataItemState.Modified)) != 0; }
        }

        /// <summary>
        /// Takes the title, size, type and times of another media.
        /// </summary>
        public virtual void Assign(object source)
        {
            IBaseMedia media = source as IBaseMedia;
            if (media != null)
            {
                Title = media.Title;
                Size = media.Size;
                MediaType = media.MediaType;
                AddedTime = media.AddedTime;
                ModifiedTime = media.ModifiedTime;
            }
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            if (StoreMedium == StoreMedium.Local && mode == FileStreamAccess.Read)
                return File.OpenRead(Path);
            return FileManager.Open(Path, mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return FileManager.GetFile(Path, storage, completed, userState);
        }

        /// <summary>
        /// Whether putting the file is the media's whole save, with no save of its list after.
        /// </summary>
        protected virtual bool SavedByPut
        {
            get { return false; }
        }

        /// <summary>
        /// A media saved by its put is, once the file is on the phone, one the phone holds.
        /// </summary>
        public virtual IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            Size = source.Length;
            SyncCompletedHandler accepted = delegate(object sender, SyncCompletedEventArgs e) { if (e.IsSuccessCompleted && SavedByPut) AcceptChanges(); };
            return FileManager.PutFile(Path, source, accepted + completed, userState);
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
