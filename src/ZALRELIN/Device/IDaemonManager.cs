using System;
using Microsoft.Win32;

namespace ZALRELIN.Device
{
    public delegate void SyncCompletedHandler(object sender, SyncCompletedEventArgs e);

    /// <summary>
    /// Controls the helper service on the phone: its presence, version, root status, and lifecycle.
    /// </summary>
    public interface IDaemonManager : IMobileReadSync
    {
        string PackageName { get; }

        string Version { get; }

        bool Exists { get; }

        bool HasRootPower { get; }

        /// <summary>
        /// This event is raised when elevating to root needs the user's confirmation.
        /// </summary>
        event EventHandler ElevationRootConfirm;

        /// <summary>
        /// method MethodName asynchronous
        /// </summary>
        /// <param name="completed">When Task.state == Success, this method is invoked.When async task failed, Task.Result or Task.Error can descript failed reason.</param>
        /// <param name="userState">User data can by attached here.Task.UserState will return its value </param>
        /// <returns>A asynchronous task</returns>
        IAsyncTask Start(SyncCompletedHandler completed, object userState);

        /// <summary>
        /// Like Start, these run asynchronously and report through the completed callback and the
        /// returned task.
        /// </summary>
        IAsyncTask Stop(SyncCompletedHandler completed, object userState);
        IAsyncTask Install(IFileProvider source, AppInstallOptions options, SyncCompletedHandler completed, object userState);
        /// <summary>
        /// Uninstall takes only options, because the package is the service's own PackageName.
        /// </summary>
        IAsyncTask UnInstall(AppUninstallOptions options, SyncCompletedHandler completed, object userState);
        IAsyncTask CheckUpdateDaemon(SyncCompletedHandler completed, object userState);
    }
}
