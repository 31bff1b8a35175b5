namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// A virtual album as PhotoDB5 reads its photos: the subclass picks the query, IntId is the
    /// album or person Z_PK; reading bursts sets KeyPhotoId.
    /// </summary>
    public interface IBaseIOSFavoriteFolder
    {
        FavoriteSubClass SubClass { get; }

        int IntId { get; }

        string KeyPhotoId { get; set; }
    }
}
