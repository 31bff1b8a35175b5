namespace ZALRELIN.Device
{
    public interface IProgressChangedEventArgs
    {
        /// <summary>
        /// Percentage points gained since the previous report.
        /// </summary>
        double ProgressIncrement { get; }
    }
}
