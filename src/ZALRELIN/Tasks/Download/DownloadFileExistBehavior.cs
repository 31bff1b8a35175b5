namespace ZALRELIN.Tasks.Download
{
    /// <summary>
    /// What a download does when its file is already in the folder.
    /// </summary>
    public enum DownloadFileExistBehavior
    {
        Overwrite = 0,
    }
}
