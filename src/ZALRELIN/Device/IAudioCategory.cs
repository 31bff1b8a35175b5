namespace ZALRELIN.Device
{
    /// <summary>
    /// An artist, album or genre of the music library, found by its Title.
    /// </summary>
    public interface IAudioCategory : IMediaCategory, ITitledObject, IIntIdKeyDataItem
    {
    }
}
