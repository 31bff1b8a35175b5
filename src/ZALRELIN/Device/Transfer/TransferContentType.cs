using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The kinds of content a transfer moves, one task per kind; the app-file kinds share one task.
    /// </summary>
    [Flags]
    public enum TransferContentType
    {
        None = 0,
        Contacts = 0x01,
        Messages = 0x02,
        CallLogs = 0x04,
        Calendar = 0x08,
        Reminders = 0x10,
        Photos = 0x20,
        CameraPhotos = 0x40,
        CameraVideos = 0x80,
        Music = 0x100,
        Videos = 0x200,
        Apps = 0x400,
        AppData = 0x800,
        Ringtones = 0x1000,
        Recordings = 0x2000,
        Voicemail = 0x4000,
        BrowserMark = 0x8000,
        BrowserHistory = 0x10000,
        Notes = 0x20000,
        WeChat = 0x40000,
        BlockedList = 0x80000,
        AppList = 0x100000,
        AlarmClock = 0x200000,
        Wallpaper = 0x400000,
        AppPhotos = 0x800000,
        AppVideos = 0x1000000,
        AppDocuments = 0x2000000,

        /// <summary>
        /// The media kinds, which run one after another in one slot of a parallel transfer.
        /// </summary>
        AllMedia = Photos | CameraPhotos | CameraVideos | Music | Videos | Ringtones | Recordings | Voicemail,
        AllAppFiles = AppPhotos | AppVideos | AppDocuments,
        All = 0x3FFFFFF,
    }
}
