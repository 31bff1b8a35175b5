namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// One album of Photos.sqlite as listed in the album tree.
    /// </summary>
    public class IOSPhotoFolderRecord : DataRecord
    {
        public int id;
        public string uid;
        public string title;
        public string keyPhotoId;
        public MediaFolderKind kind;
        public MediaFolderCategory category;
        public AlbumType albumType;
        public FavoriteSubClass subClass;

        public IOSPhotoFolderRecord()
        {
        }

        public IOSPhotoFolderRecord(int id, string uid, string title, MediaFolderCategory category, AlbumType albumType)
        {
            this.id = id;
            this.uid = uid;
            this.title = title;
            this.category = category;
            this.albumType = albumType;
        }
    }
}
