namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// A content task whose filter leaves some of the source's items out; it counts them.
    /// </summary>
    public interface IFilterContentTransferTask : IContentTransferTask
    {
    }
}
