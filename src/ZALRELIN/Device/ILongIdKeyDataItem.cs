/*
 * A long-valued Id key, the 64-bit counterpart of IIntIdKeyDataItem.
 */
namespace ZALRELIN.Device
{
    public interface ILongIdKeyDataItem
    {
        long Id { get; }
    }
}
