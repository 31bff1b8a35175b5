namespace ZALRELIN.Device
{
    public interface IParallelAsyncTaskScheduler : IAsyncTaskScheduler
    {
        int MaxParallelTaskCount { get; set; }
    }
}
