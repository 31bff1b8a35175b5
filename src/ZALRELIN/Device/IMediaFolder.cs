/*
 * A titled, renamable media folder keyed by object id, with a path string.
 */
namespace ZALRELIN.Device
{
    public interface IMediaFolder : IBaseFolder, IRenamableTitledObject, IObjectIdKeyDataItem
    {
        string Path { get; }
    }
}
