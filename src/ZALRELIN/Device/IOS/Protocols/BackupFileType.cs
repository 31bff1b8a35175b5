namespace ZALRELIN.Device.IOS.Protocols
{
    public enum BackupFileType
    {
        Unknown,
        /// <summary>
        /// Info.plist, Status.plist, Manifest.plist, Manifest.mbdb or Manifest.db.
        /// </summary>
        ManifestFile,
        /// <summary>
        /// Written under another name than its backup name (OutFileName).
        /// </summary>
        RedirectedFile
    }
}
