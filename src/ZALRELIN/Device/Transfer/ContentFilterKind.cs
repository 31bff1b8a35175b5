namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Why a content task asks its item filter: to count the content, to make the item tasks, or
    /// to move an item.
    /// </summary>
    public enum ContentFilterKind
    {
        Count,
        Transfer,
        InitTask,
    }
}
