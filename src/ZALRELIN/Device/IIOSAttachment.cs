/*
 * An attachment that is also file media keyed by object id, with a UID string.
 */
namespace ZALRELIN.Device
{
    public interface IIOSAttachment : IAttachment, IFileMedia, IObjectIdKeyDataItem
    {
        string UID { get; }
    }
}
