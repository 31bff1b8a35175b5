/*
 * A single read-only absolute path for the implementing type.
 */
namespace ZALRELIN.Device
{
    public interface IFolderAbsolutePath
    {
        string AbsolutePath { get; }
    }
}
