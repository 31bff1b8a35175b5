/*
 * Declares entry points of the native androidappleservice library and runs its start call on a
 * dedicated background thread. Init turns native logging off on every call and then launches a
 * thread only when neither the starting nor the started flag is set. DoStart moves the state from
 * starting to started and passes the app's personal files folder, plus a "usbmuxd" socket path
 * inside it, to start. The flags are plain statics read and written without a lock.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Runtime;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Interop.Android {
    internal static class AndroidAppleService {
        const string AndroidAppleServiceDllName = "androidappleservice";

        /// <summary>
        /// Set by Init before the thread launches, so a second Init made before DoStart runs does
        /// not launch another thread.
        /// </summary>
        static bool starting = false;
        /// <summary>
        /// True only while the native start call is running; DoStart resets it when start returns,
        /// so a later Init can launch the service again.
        /// </summary>
        static bool started = false;

        [DllImport(AndroidAppleServiceDllName, EntryPoint = "start")]
        public static extern int start([MarshalAs(UnmanagedType.LPStr)] string lockdownPath, [MarshalAs(UnmanagedType.LPStr)] string socketPath);
        [DllImport(AndroidAppleServiceDllName, EntryPoint = "stop")]
        public static extern void stop();
        [DllImport(AndroidAppleServiceDllName, EntryPoint = "addDevice")]
        public static extern int addDevice(int fd);
        [DllImport(AndroidAppleServiceDllName, EntryPoint = "removeDevice")]
        public static extern void removeDevice([MarshalAs(UnmanagedType.LPStr)] string uuid);
        [DllImport(AndroidAppleServiceDllName, EntryPoint = "disableLog")]
        public static extern void disableLog();
        public static void Init() {
            disableLog();
            if (!started && !starting) {
                starting = true;
                Thread task = new Thread(DoStart);
                task.TrySetApartmentState(ApartmentState.MTA);
                task.Priority = ThreadPriority.AboveNormal;
                task.IsBackground = true;
                task.Start();
            }
        }

        static void DoStart() {
            starting = false;
            started = true;

            string filesPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); ;
            string socketPath = Path.Combine(filesPath, "usbmuxd");
            // Blocks this background thread for as long as the native service runs; its return
            // code is ignored.
            start(filesPath, socketPath);
            started = false;
        }
    }
}
