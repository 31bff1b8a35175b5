// Stand-in for the analytics tracker of the Syromex.DataCollect library: events go to the log.
using ZALRELIN.Common;

namespace Syromex.DataCollect
{
    public class GATracker
    {
        private static readonly GATracker instance = new GATracker();

        public static GATracker Instance
        {
            get { return instance; }
        }

        public void TrackEvent(string category, string action, string label)
        {
            Loger.Info(string.Format("Event {0}/{1}: {2}", category, action, label));
        }
    }
}
