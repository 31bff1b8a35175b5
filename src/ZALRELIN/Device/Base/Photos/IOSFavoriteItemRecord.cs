namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// One photo of a virtual album: the photo's uid and the folder category it belongs to.
    /// </summary>
    public class IOSFavoriteItemRecord : DataRecord
    {
        public string id;
        public string mediaId;
        public int order;
        public MediaFolderCategory category;
    }
}
