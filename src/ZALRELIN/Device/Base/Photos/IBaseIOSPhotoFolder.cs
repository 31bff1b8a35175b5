namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// An album as PhotoDB5 reads its photos: the category picks the query, IntId is the album's
    /// Z_PK.
    /// </summary>
    public interface IBaseIOSPhotoFolder
    {
        MediaFolderCategory Category { get; }

        int IntId { get; }
    }
}
