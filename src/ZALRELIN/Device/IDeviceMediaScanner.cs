namespace ZALRELIN.Device
{
    /// <summary>
    /// determine whether supported by run mediascanner 
    /// </summary>
    public interface IDeviceMediaScanner
    {
        /// <summary>
        /// MediaScanner returns a task; PerformMediaScanner is the call that does not return one.
        /// </summary>
        IAsyncTask MediaScanner(string path);
        void PerformMediaScanner(string path);
    }
}
