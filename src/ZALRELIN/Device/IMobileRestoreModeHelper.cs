namespace ZALRELIN.Device
{
    public static class IMobileRestoreModeHelper
    {
        /// <summary>
        /// Puts the device in restore mode unless it is in it already.
        /// </summary>
        public static bool EnterRestoreMode(IMobileRestoreMode mode)
        {
            IMobileRestoreManager manager = mode.RestoreManager;
            return manager != null && (manager.InRestoreMode || manager.EnterRestoreMode());
        }
    }
}
