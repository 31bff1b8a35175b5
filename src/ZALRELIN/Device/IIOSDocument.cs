/*
 * A document that is also file media keyed by object id, with a DocType string.
 */
namespace ZALRELIN.Device
{
    public interface IIOSDocument : IDocument, IFileMedia, IObjectIdKeyDataItem
    {

        string DocType { get; }
    }
}
