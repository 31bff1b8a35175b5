/*
 * Favorite folders and their items. Each folder is a photo album with a default folder id, a
 * subclass, a cover media id and an item collection. Each item ties a folder id to a media id,
 * with a display order and the resolved media and folder objects. Folders are added under a
 * default folder id, with or without a subclass. Items are added by folder id and photo id. All
 * ids are typed object.
 */
using System.Collections;

namespace ZALRELIN.Device
{
    public interface IFavoriteFolder : IPhotoAlbum
    {
        object DefaultFolderId { get; }
        FavoriteSubClass SubClass { get; }
        object CoverMediaId { set; get; }
        IFavoriteItems Items { get; }
    }
    public interface IFavoriteFolders : IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, ICollection, IDataItemList
    {
        IFavoriteFolder Add(object defaultFolderId, string name);
        IFavoriteFolder Add(object defaultFolderId, FavoriteSubClass subClass, string name);
        IFavoriteFolder Find(object id);
        bool Contains(IFavoriteFolder value);
        void Clear();
        bool Remove(IFavoriteFolder value);
        void RemoveAt(int index);

        new IFavoriteFolder this[int index] { get; }
    }
    public interface IFavoriteItem:  IObjectIdKeyDataItem
    {
        /// <summary>
        /// 对应相册或文件夹的ObjectId
        /// </summary>
        object FolderId { get; }

        /// <summary>
        /// 对应的媒体文件ID
        /// </summary>
        object MediaId { get; }

        /// <summary>
        /// 在相册中的显示顺序
        /// </summary>
        int Order { get; set; }

        /// <summary>
        /// 所对应的媒体文件
        /// </summary>
        IMedia Media { get; set; }

        /// <summary>
        /// 所对应的文件夹
        /// </summary>
        IMediaFolder Folder { get; set; }
    }

    /// <summary>
    /// Items are found or removed by their own id as well as by position. RemoveById returns a
    /// bool.
    /// </summary>
    public interface IFavoriteItems : ICollection
    {
        IFavoriteItem Add(object folderId, object photoId);
        IFavoriteItem FindById(object id);
        bool Contains(IFavoriteItem value);
        void Clear();
        bool Remove(IFavoriteItem value);
        void RemoveAt(int index);

        bool RemoveById(object id);
        new IFavoriteItem this[int index] { get; }
    }

    public interface IFavoriteManager
    {
        IFavoriteFolders FavoriteFolders { get; }
    }
}
