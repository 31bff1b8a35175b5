namespace ZALRELIN.Device
{
    public static class IMobileTransactionHelper
    {
        public static IAsyncTask Commit(this IMobileTransaction transaction, int batchCount)
        {
            return transaction.Commit(batchCount, null, null);
        }
    }
}
