namespace ZALRELIN.Device
{
    public static class IMobilePrepareSaveSyncHelper
    {
        public static IAsyncTask PrepareSave(this IMobilePrepareSaveSync sync, PurposeOfPrepareSave purpose)
        {
            return sync.PrepareSave(purpose, null, null);
        }
    }
}
