using System;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An album of an iPhone's library beside its folders (one its user made, Favorites, Selfies...),
    /// with the photos it holds.
    /// </summary>
    internal class IOSFavoriteFolder : DataItem<IOSFavoriteFolderRecord>, IFavoriteFolder, IBaseIOSFavoriteFolder
    {
        public IOSFavoriteFolder(IOSFavoriteFolderRecord record)
            : base(record)
        {
            this.Photos = new ItemList();
        }

        public ItemList Photos { get; private set; }
        public IFavoriteItems Items { get { return this.Photos; } }
        public object Id { get { return this.Record.uid; } }
        public int IntId { get { return this.Record.id; } }
        public object DefaultFolderId { get { return null; } }
        public FavoriteSubClass SubClass { get { return this.Record.subClass; } }
        public MediaFolderCategory Category { get { return this.Record.category; } }
        public MediaFolderKind Kind { get { return this.Record.kind; } }
        public MediaAttributes Attributes { get { return default(MediaAttributes); } }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public string KeyPhotoId
        {
            get { return this.Record.keyPhotoId; }
            set { this.Record.keyPhotoId = value; }
        }

        public object CoverMediaId
        {
            get { return this.Record.keyPhotoId; }
            set { this.Record.keyPhotoId = (string)value; }
        }

        internal class ItemList : DataItemList<IOSFavoriteItem, IFavoriteItem>, IFavoriteItems
        {
            public IFavoriteItem Add(object folderId, object photoId)
            {
                throw new NotSupportedException("An iPhone's albums are only read.");
            }

            public IFavoriteItem FindById(object id)
            {
                foreach (IOSFavoriteItem item in this)
                {
                    if (Equals(item.Id, id))
                    {
                        return item;
                    }
                }
                return null;
            }

            public bool RemoveById(object id)
            {
                throw new NotSupportedException("An iPhone's albums are only read.");
            }
        }
    }
}
