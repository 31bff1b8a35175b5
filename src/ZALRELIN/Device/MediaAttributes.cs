using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum MediaAttributes
    {
        None = 0x00,
        CanRemove = 0x001,
        CanRename = 0x002,
        CanModify = 0x004,
        NewAdded = 0x008,
        IsUploading = 0x010,
        IsDeleteting = 0x020,
        IsMovingPlace = 0x040,
        CanAdd = 0x080,
        CanDelete = 0x100,
        /// <summary>
        /// CanAll combines the five permission bits to 0x187. State bits such as NewAdded or
        /// IsUploading are not part of it.
        /// </summary>
        CanAll = CanRemove | CanRename | CanModify | CanAdd | CanDelete,
        System = 0x200,
        NeedDaemonAdd = 0x400,
        CanParallelRead = 0x800,
        Hidden = 0x1000,
        ShareContent = 0x2000,
    }

    /// <summary>
    /// These flags describe what a media source supports. There is no zero member, so an empty set
    /// has no name.
    /// </summary>
    [Flags]
    public enum MediaCapacitability
    {
        Location = 0x01,
        Stream = 0x02,
        RandomAccess = 0x04,
        DenyNotSupported = 0x08,
        FavoriteFolder = 0x10,
        CameraReadOnly = 0x20,
        CanSetThumbnail = 0x40,
        Insert = 0x80,
        Select = 0x100,
        Export = 0x200,
        Delete = 0x400,
        Update = 0x800,
        /// <summary>
        /// The media are files in folders the device's file system shows (an Android phone).
        /// </summary>
        FileSystem = 0x1000,
        /// <summary>
        /// The device keeps a camera folder of its own that takes the camera's items.
        /// </summary>
        CameraFolder = 0x2000,
        /// <summary>
        /// Media folders have paths the items are put under.
        /// </summary>
        Path = 0x4000,
        /// <summary>
        /// Add and Remove are other names of Insert and Delete; Favorite of FavoriteFolder;
        /// Thumbnailing of CanSetThumbnail; NotSupportCopy of DenyNotSupported (a file of an
        /// extension the device does not support is not copied).
        /// </summary>
        Add = Insert,
        Remove = Delete,
        Favorite = FavoriteFolder,
        Thumbnailing = CanSetThumbnail,
        NotSupportCopy = DenyNotSupported,
    }
}
