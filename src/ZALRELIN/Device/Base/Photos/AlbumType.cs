namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// Real albums form the album tree; Virtual ones (smart albums, people, media types) are
    /// listed with the favourites.
    /// </summary>
    public enum AlbumType
    {
        Real,
        Virtual,
    }
}
