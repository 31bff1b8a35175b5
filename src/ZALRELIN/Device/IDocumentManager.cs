/*
 * Document access that pairs the document list with a document count.
 */
namespace ZALRELIN.Device
{
    public interface IDocumentManager : IMobileResManager, IMobileListSync
    {
        IDocumentList Documents { get; }

        int DocumentsCount { get; }
    }
}
