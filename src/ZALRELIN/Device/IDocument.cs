namespace ZALRELIN.Device
{
    /// <summary>
    /// A document file on the device, keyed by an object Id.
    /// </summary>
    public interface IDocument : IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IObjectIdKeyDataItem
    {
    }
}
