namespace ZALRELIN.Device
{
    public static class IMobileSyncHelper
    {
        public static IAsyncTask Save(this IMobileWriteSync sync)
        {
            return sync.Save(null, null);
        }
    }
}
