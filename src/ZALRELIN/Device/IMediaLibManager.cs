/*
 * Media library access. It combines playlists, audio categories and capability data with the media
 * list and the category list. Supported extensions are queried per category, and encode parameters
 * per source media type and target category.
 */
namespace ZALRELIN.Device
{
    public interface IMediaLibManager : IMobileResManager, IMobileListSync, IPlaylistManager, IMediaCategoryManager, IMediaCapacitability
    {
        IPlayableMediaList Medias { get; }

        IMediaCategoryList Categories { get; }

        string[] GetSupportFileExtensions(MediaCategoryType category);

        IEncodeParams GetEncodeParams(MediaType sourceMediaType, MediaCategoryType toCategory);
    }
}
