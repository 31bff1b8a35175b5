using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Interop
{
    internal static class SafeHandleHelper
    {
        /// <summary>
        /// Closes the handle; a null handle is left alone.
        /// </summary>
        public static void SafeClose(SafeHandle handle)
        {
            if (handle != null)
            {
                handle.Close();
            }
        }
    }
}
