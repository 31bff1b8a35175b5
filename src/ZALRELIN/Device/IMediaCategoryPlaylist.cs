/*
 * Exposes a MediaCategoryType for the implementing type.
 */
namespace ZALRELIN.Device
{
    public interface IMediaCategoryPlaylist
    {
        MediaCategoryType MediaCategory { get; }
    }
}
