namespace ZALRELIN.Device
{
    public interface IFileSystemInfoName
    {
        string Name { get; }

        string FullName { get; }
    }
}
