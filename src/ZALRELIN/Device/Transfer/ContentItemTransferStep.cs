namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The steps of one item's transfer; each change is reported as a step named after it.
    /// </summary>
    public enum ContentItemTransferStep
    {
        None,
        Start,
        Downloading,
        Converting,
        Uploading,
        Failure,
    }
}
