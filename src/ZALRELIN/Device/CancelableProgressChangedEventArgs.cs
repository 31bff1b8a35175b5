using System;
using System.ComponentModel;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Progress of a task with its exact percentage, its running time and the estimated time left.
    /// </summary>
    public class CancelableProgressChangedEventArgs : ProgressChangedEventArgs, IProgressChangedEventArgs
    {
        public CancelableProgressChangedEventArgs(double percent, object userState)
            : this(percent, TimeSpan.Zero, TimeSpan.MaxValue, userState)
        {
        }

        public CancelableProgressChangedEventArgs(double percent, TimeSpan elapsedTime, TimeSpan remainingTime, object userState)
            : base((int)percent, userState)
        {
            HiProgressPercentage = percent;
            ElapsedTime = elapsedTime;
            RemainingTime = remainingTime;
        }

        public double HiProgressPercentage { get; private set; }

        public TimeSpan ElapsedTime { get; private set; }

        public TimeSpan RemainingTime { get; private set; }

        public double ProgressIncrement { get; internal set; }
    }
}
