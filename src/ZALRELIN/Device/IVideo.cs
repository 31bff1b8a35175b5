namespace ZALRELIN.Device
{
    /// <summary>
    /// A video item of IVideoList; playable, and visual like a photo.
    /// </summary>
    public interface IVideo : IPlayableMedia, IVisualMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
    }
}
