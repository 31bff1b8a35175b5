using System.Linq;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's videos: the files under DCIM and Movies of its card; a video put on the phone
    /// is scanned into its media store.
    /// </summary>
    class VideoManager : FolderMediaManager<VideoFolder, IVideoFolder>, IVideoManager
    {
        private static readonly string[] supportFileExtensions = { "mp4", "3gp", "mkv", "webm" };

        public VideoManager(AndroidDevice device)
            : base(device, new FolderList(device), MediaType.Video, supportFileExtensions)
        {
        }

        public IVideoFolderList Folders
        {
            get { return (FolderList)folders; }
        }

        public int VideoCount
        {
            get { return folders.Sum(f => f.Items.Count); }
        }

        internal class FolderList : MediaFolderList<VideoFolder, IVideoFolder>, IVideoFolderList
        {
            public FolderList(AndroidDevice device)
                : base(device, new[] { "DCIM", "Movies" }, supportFileExtensions, (path, category) => new VideoFolder(device, path, category))
            {
            }
        }
    }
}
