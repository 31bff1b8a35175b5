/*
 * Declares the manager contracts for several device data kinds, each reaching its data through one
 * list or folder-list property. All eight derive from IMobileResManager, five also from
 * IMediaCapacitability, and only IPhotoManager adds IFavoriteManager.
 */
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    #region MediaLibraryManager

    public interface IVideoManager : IMobileResManager, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IMediaCapacitability
    {
        IVideoFolderList Folders { get; }

        int VideoCount { get; }
    }

    public interface IPhotoManager : IMobileResManager, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IFavoriteManager, IMediaCapacitability
    {
        IPhotoFolderList Folders { get; }

        int PhotoCount { get; }
    }

    public interface IRingtoneManager : IMobileResManager, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IMediaCapacitability
    {
        IRingtoneList Ringtones { get; }
    }

    /// <summary>
    /// Carries no sync interfaces itself; IVoicemailList declares the list, read and write sync
    /// set, so callers reach them through Voicemails.
    /// </summary>
    public interface IVoicemailManager : IMobileResManager, IMediaCapacitability
    {
        IVoicemailList Voicemails { get; }
    }

    public interface IWallpaperSetting : IMobileSync, IMobileReadSync, IMobileWriteSync, IMobileResManager
    {
        IWallpaperList Items { get; }
    }

    public interface IReminderManager : IMobileResManager
    {
        IReminderList Reminders { get; }
    }

    /// <summary>
    /// Has IMobileSync but not IMobileListSync; INoteFolderList declares both.
    /// </summary>
    public interface INotesManager : IMobileResManager, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        INoteFolderList Folders { get; }
    }

    public interface IRecordingManager : IMobileResManager, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IMediaCapacitability
    {
        IRecordingList Recordings { get; }
    }

    #endregion MediaLibraryManager
}
