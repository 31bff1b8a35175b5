namespace ZALRELIN.Device
{
    /// <summary>
    /// A music item of IAudioList.
    /// </summary>
    public interface IAudio : IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IRenamableTitledObject, ITitledObject, ITimeObject, IDataItem, IMobileItemSync, IThumbnailMedia, IBaseMetaInfo, IObjectIdKeyDataItem
    {
    }
}
