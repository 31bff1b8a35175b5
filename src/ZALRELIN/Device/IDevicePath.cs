/*
 * Device-side path format: joins two path parts and reports the separator character.
 */
namespace ZALRELIN.Device
{
    public interface IDevicePath
    {
        string Combine(string path1, string path2);

        char DirectorySeparatorChar { get; }
    }
}
