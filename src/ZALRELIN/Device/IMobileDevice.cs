/*
 * Declares the disposable root object for one connected device: connection, capacitabilities,
 * info, daemon manager, settings, statistics and storage, plus one property per data manager from
 * files and contacts through to messaging apps. Callers reach every data kind through these
 * getters and release the device with Dispose.
 */
using System;
using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IMobileDevice : IDisposable
    {
        IDeviceConnection Connection { get; }

        DeviceCapacitabilities Capacitabilities { get; }

        IDeviceInfo DeviceInfo { get; }

        IDaemonManager DaemonManager { get; }

        /// <summary>
        /// Returns a System.Drawing Bitmap, which is IDisposable.
        /// </summary>
        Bitmap GetScreenshot();

        IDeviceSettings Settings { get; }

        IDataStatistics Statistics { get; }

        bool IsStorageExists { get; }

        IStorageSpaceInfos StorageInfos { get; }

        IFileManager FileManager { get; }

        IContactManager ContactManager { get; }

        ISmsManager SmsManager { get; }

        IPhotoManager PhotoManager { get; }

        /// <summary>
        /// IMusicManager also derives from IPlaylistManager, so playlists are reached through this
        /// property.
        /// </summary>
        IMusicManager MusicManager { get; }

        IVideoManager VideoManager { get; }

        IAppManager AppManager { get; }

        IMediaLibManager MediaManager { get; }

        ICallManager CallManager { get; }

        ICalendarManager CalendarManager { get; }

        IAlarmClockManager AlarmManager { get; }

        IBrowserMarkManager BrowserMarkManager { get; }

        IBrowserHistoryManager BrowserHistoryManager { get; }

        INotesManager NotesManager { get; }

        IRingtoneManager RingtoneManager { get; }

        IRecordingManager RecordingManager { get; }

        IVoicemailManager VoicemailManager { get; }

        IReminderManager ReminderManager { get; }

        IAppDocumentManager AppDocumentManager { get; }

        IWhatsappManager WhatsappManager { get; }

        IWeChatManager WeChatManager { get; }

        IAppListManager AppListManager { get; }
    }
}
