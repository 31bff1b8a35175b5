namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// One virtual album (favourites, selfies, people, a media type...) of Photos.sqlite; subClass
    /// tells which.
    /// </summary>
    public class IOSFavoriteFolderRecord : IOSPhotoFolderRecord
    {
    }
}
