/*
 * Shared integer Id key for data items such as contacts, groups and properties.
 */
namespace ZALRELIN.Device
{
    public interface IIntIdKeyDataItem
    {
        int Id { get; }
    }
}
