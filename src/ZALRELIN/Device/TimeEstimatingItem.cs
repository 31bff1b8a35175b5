using System;
using System.Diagnostics;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Estimates the time left for Total units of work: the units not yet done over the measured
    /// speed (SampleSpeed until something was done), plus extraTime in proportion to what is left.
    /// A negative Total means the amount is unknown.
    /// </summary>
    public class TimeEstimatingItem
    {
        private readonly Stopwatch watch = Stopwatch.StartNew();
        private readonly TimeSpan extraTime;
        private double processed;

        public TimeEstimatingItem(double total, double sampleSpeed)
            : this(total, sampleSpeed, TimeSpan.Zero)
        {
        }

        public TimeEstimatingItem(double total, double sampleSpeed, TimeSpan extraTime)
        {
            Total = total;
            SampleSpeed = sampleSpeed;
            this.extraTime = extraTime;
        }

        public double Total { get; private set; }

        public double SampleSpeed { get; set; }

        /// <summary>
        /// Units done per second of SampleTime.
        /// </summary>
        public double AverageSpeed
        {
            get
            {
                double seconds = SampleTime.TotalSeconds;
                return seconds > 0 ? processed / seconds : 0;
            }
        }

        public TimeSpan RemainingTime
        {
            get
            {
                if (Total < 0)
                    return TimeSpan.MaxValue;
                double left = Math.Max(0, Total - processed);
                if (left == 0)
                    return TimeSpan.Zero;
                double speed = AverageSpeed > 0 ? AverageSpeed : SampleSpeed;
                if (speed <= 0)
                    return TimeSpan.MaxValue;
                return TimeSpan.FromSeconds(left / speed) + TimeSpan.FromTicks((long)(extraTime.Ticks * left / Total));
            }
        }

        /// <summary>
        /// The time the done units took: by default since the item was made or restarted.
        /// </summary>
        protected virtual TimeSpan SampleTime
        {
            get { return watch.Elapsed; }
        }

        public void Start()
        {
            watch.Restart();
        }

        public void UpdateAdd(double amount)
        {
            lock (watch)
                processed += amount;
        }
    }
}
