namespace ZALRELIN.Device
{
    /// <summary>
    /// Marks a directory in which links can be made.
    /// </summary>
    public interface IDirectoryInfoMakeLink
    {
    }
}
