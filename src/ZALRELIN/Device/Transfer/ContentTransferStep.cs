namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The steps of one content task, in the order ContentTransferTask.OnWork goes through them;
    /// each change is reported as a step named after it.
    /// </summary>
    public enum ContentTransferStep
    {
        None,
        CheckingSource,
        CheckingDest,
        LoadingSource,
        Loaded,
        DetermineTasks,
        PrepareSave,
        CheckSpacing,
        Start,
        Finish,
        Cleanup,
    }
}
