namespace ZALRELIN.Device
{
    /// <summary>
    /// Steps reported through OnStepChanging and ExecuteTask.
    /// </summary>
    public enum TaskStep
    {
        None,
        Prepare,
        Init,
        Checking,
        CheckDevice,
        WaitReady,
        WaitReplug,
        NeedReplug,
        NeedAuth,
        Ready,
        FindingCloudDriver,
        DownloadDriver,
        DownloadFile,
        Unzip,
        InstallDriver,
        Null = None
    }
}
