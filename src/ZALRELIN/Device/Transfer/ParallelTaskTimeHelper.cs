using System;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// The time tasks take when they run on a number of lanes at once, each task, in the order
    /// added, taking the lane that is free first.
    /// </summary>
    public class ParallelTaskTimeHelper
    {
        private readonly TimeSpan[] lanes;

        public ParallelTaskTimeHelper(int parallelism)
        {
            lanes = new TimeSpan[Math.Max(1, parallelism)];
        }

        public void AddTask(TimeSpan time)
        {
            int first = 0;
            for (int i = 1; i < lanes.Length; i++)
            {
                if (lanes[i] < lanes[first])
                    first = i;
            }
            lanes[first] += time;
        }

        /// <summary>
        /// When the last lane is done.
        /// </summary>
        public TimeSpan FinalTotalTaskTime
        {
            get
            {
                TimeSpan total = TimeSpan.Zero;
                foreach (TimeSpan lane in lanes)
                {
                    if (lane > total)
                        total = lane;
                }
                return total;
            }
        }
    }
}
