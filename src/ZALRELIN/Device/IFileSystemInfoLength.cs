namespace ZALRELIN.Device
{
    public interface IFileSystemInfoLength
    {
        long Length { get; }
    }
}
