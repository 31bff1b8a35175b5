namespace ZALRELIN.Device
{
    public delegate void IAsyncTaskStepEventHandler(object sender, IAsyncTaskStepEventArgs e);

    /// <summary>
    /// A step a task reports: its name, the step (often a TaskStep) and a value that goes with it.
    /// A handler sets Handled to stop the step from being passed on.
    /// </summary>
    public interface IAsyncTaskStepEventArgs
    {
        string Name { get; }

        object Step { get; }

        object Value { get; }

        bool Handled { get; set; }
    }
}
