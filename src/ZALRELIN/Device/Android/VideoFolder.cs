using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A folder of the phone's card with its videos.
    /// </summary>
    class VideoFolder : MediaFolder, IVideoFolder
    {
        private readonly VideoList items;

        public VideoFolder(AndroidDevice device, string path, MediaFolderCategory category)
            : base(device, path, category)
        {
            items = new VideoList(this);
        }

        public IVideoList Items
        {
            get { return items; }
        }

        internal override void Load(IDeviceFileInfo file)
        {
            Video video = new Video(Device, file.Path, Category == MediaFolderCategory.Camera ? MediaCategoryType.CameraVideo : MediaCategoryType.Movie)
                { Size = file.Length, AddedTime = file.CreationTime, ModifiedTime = file.LastWriteTime };
            items.ListAdd(video);
            video.AcceptChanges();
        }

        internal class VideoList : DataItemList<Video, IVideo>, IVideoList
        {
            private readonly VideoFolder folder;

            public VideoList(VideoFolder folder)
            {
                this.folder = folder;
            }

            public IVideo Add(string destFileName)
            {
                return Add(destFileName, MediaCategoryType.Movie);
            }

            /// <summary>
            /// A new file of the folder, to be put on the phone.
            /// </summary>
            public IVideo Add(string destFileName, MediaCategoryType category)
            {
                Video video = new Video(folder.Device, UnixPath.Combine(folder.Path, destFileName), category);
                Add(video);
                return video;
            }
        }
    }
}
