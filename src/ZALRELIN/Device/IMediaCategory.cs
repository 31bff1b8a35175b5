/*
 * Titled categories keyed by integer id, each with a MediaCategoryType, held in a list that offers
 * Contains and a get-only indexer.
 */
namespace ZALRELIN.Device
{
    public interface IMediaCategory : ITitledObject, IIntIdKeyDataItem
    {
        MediaCategoryType CategoryType { get; }
    }

    public interface IMediaCategoryList : System.Collections.ICollection
    {
        bool Contains(IMediaCategory value);

        new IMediaCategory this[int index] { get; }
    }
}
