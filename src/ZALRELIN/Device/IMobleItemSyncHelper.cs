namespace ZALRELIN.Device
{
    public static class IMobleItemSyncHelper
    {
        public static IAsyncTask Save(this IMobileItemSync item)
        {
            return item.Save(null, null);
        }
    }
}
