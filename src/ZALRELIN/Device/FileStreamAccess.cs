namespace ZALRELIN.Device
{
    /// <summary>
    /// How a stream is opened: Read opens an existing file; CreateNew writes the file afresh,
    /// replacing one that exists.
    /// </summary>
    public enum FileStreamAccess
    {
        Read,
        CreateNew,
    }
}
