using System.Linq;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A sound on the phone. Its id is the one of the phone's media store: a file put on the phone
    /// is scanned into the store, and the store's answer for its path is taken by Load.
    /// </summary>
    abstract class PlayableMedia<R> : FileMedia<R>, IPlayableMedia where R : PlayableMediaRecord, new()
    {
        protected PlayableMedia()
        {
        }

        protected PlayableMedia(string fullName, MediaCategoryType category)
            : base(fullName)
        {
            Record.Category = category;
        }

        public long Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }

        public double Duration
        {
            get { return Record.Duration; }
        }

        public MediaCategoryType Category
        {
            get { return Record.Category; }
        }

        public string Artist
        {
            get { return Record.Artist; }
            set { Record.Artist = value; }
        }

        public string Album
        {
            get { return Record.Album; }
            set { Record.Album = value; }
        }

        public string Genre
        {
            get { return Record.Genre; }
            set { Record.Genre = value; }
        }

        public int Year
        {
            get { return Record.Year; }
            set { Record.Year = value; }
        }

        public override void Assign(object source)
        {
            base.Assign(source);
            IPlayableMedia media = source as IPlayableMedia;
            if (media != null)
            {
                Record.Duration = media.Duration;
                Artist = media.Artist;
                Album = media.Album;
                Genre = media.Genre;
                Year = media.Year;
            }
        }

        public override IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Put", delegate(AsyncTask task)
            {
                if (!task.ExecuteTask(base.Put(source, null, null)))
                    return false;
                IIQAsyncResult scan = (IIQAsyncResult)MediaOperator.GetMediaScannerTask(FileManager.Device.Session, Path, null, null);
                if (task.ExecuteTask(scan))
                {
                    MediaScanResponse.MediaNode node = (scan.Response.GetResponse<MediaScanResponse>().items ?? new MediaScanResponse.MediaNode[0]).FirstOrDefault(n => n.path == Path);
                    if (node != null)
                        Load(node);
                }
                return true;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        /// <summary>
        /// Takes what the media scan found for the file.
        /// </summary>
        protected virtual void Load(MediaScanResponse.MediaNode node)
        {
            Id = node.id;
        }
    }
}
