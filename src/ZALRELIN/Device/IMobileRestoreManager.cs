/*
 * Restore-mode contract: Enter and Leave report success as bool, InRestoreMode reads the state,
 * GetRestoreTask returns async work with a commit flag, and two events mark entering and leaving.
 */
using System;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IMobileRestoreManager
    {
        bool InRestoreMode { get; }

        bool EnterRestoreMode();

        bool LeaveRestoreMode(bool waitdone);

        IAsyncTask GetRestoreTask(bool commit, SyncCompletedHandler completed, object userState);

        event EventHandler EnteredRestoreMode;

        event EventHandler LeavedRestoreMode;
    }

    public interface IMobileRestoreMode
    {
        IMobileRestoreManager RestoreManager { get; }
    }
}
