namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Lets a check run for a content task report its steps as the content task's own.
    /// </summary>
    internal interface IInnerContentTransferTask
    {
        void ReportStepChanged(IAsyncTaskStepEventArgs e);
    }
}
