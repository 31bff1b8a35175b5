/*
 * Audio category lists for artists, albums and genres.
 */
namespace ZALRELIN.Device
{
    public interface IMediaCategoryManager
    {
        IAudioCategoryList Artists { get; }

        IAudioCategoryList Albums { get; }

        IAudioCategoryList Genres { get; }
    }
}
