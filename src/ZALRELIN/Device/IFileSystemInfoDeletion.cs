namespace ZALRELIN.Device
{
    public interface IFileSystemInfoDeletion
    {
        void Delete();
    }
}
