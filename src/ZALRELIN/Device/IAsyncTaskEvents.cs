namespace ZALRELIN.Device
{
    public interface IAsyncTaskEvents
    {
        event IAsyncTaskStepEventHandler StepChanged;
    }
}
