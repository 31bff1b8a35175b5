/*
 * Backup mode control. Enter and Leave return a bool, and Leave takes a waitdone flag.
 * InBackupMode gives the current state, events fire on entering and leaving, and GetBackupTask
 * takes a commit flag.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IMobileBackupManager
    {
        bool InBackupMode { get; }

        bool EnterBackupMode();

        bool LeaveBackupMode(bool waitdone);

        IAsyncTask GetBackupTask(bool commit, SyncCompletedHandler completed, object userState);

        event EventHandler EnteredBackupMode;

        event EventHandler LeavedBackupMode;
    }
}
