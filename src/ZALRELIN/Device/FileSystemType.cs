namespace ZALRELIN.Device
{
    /// <summary>
    /// Folder is another name for Directory.
    /// </summary>
    public enum FileSystemType
    {
        File,
        Directory,
        Link,

        Folder = Directory,
    }
}
