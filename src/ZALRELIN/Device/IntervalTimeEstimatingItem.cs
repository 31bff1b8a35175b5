using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A TimeEstimatingItem whose speed is measured over the intervals given with each update,
    /// for work that is done in separate spells.
    /// </summary>
    public class IntervalTimeEstimatingItem : TimeEstimatingItem
    {
        private TimeSpan sampleTime;

        public IntervalTimeEstimatingItem(double total, double sampleSpeed)
            : base(total, sampleSpeed)
        {
        }

        protected override TimeSpan SampleTime
        {
            get { return sampleTime; }
        }

        public void UpdateAdd(double amount, TimeSpan elapsed)
        {
            sampleTime += elapsed;
            UpdateAdd(amount);
        }
    }
}
