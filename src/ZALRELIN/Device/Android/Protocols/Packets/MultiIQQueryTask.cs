using System.Collections.Generic;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Runs requests on one session one after another and succeeds when all of them do. Each
    /// request fills a share of the progress as its weight (1 unless given) is of the sum of the
    /// weights. A null task (an item with nothing to send) is left out.
    /// </summary>
    public class MultiIQQueryTask : MultiAsyncTask
    {
        private readonly Session session;
        private readonly Dictionary<IAsyncTask, int> weights = new Dictionary<IAsyncTask, int>();
        private int totalWeight;

        public MultiIQQueryTask(Session session, SyncCompletedHandler completed, object userState)
            : this(session, completed, null, userState)
        {
        }

        /// <summary>
        /// onCompleted is called before allCompleted.
        /// </summary>
        public MultiIQQueryTask(Session session, SyncCompletedHandler onCompleted, SyncCompletedHandler allCompleted, object userState)
            : base(onCompleted, userState)
        {
            this.session = session;
            Completed += allCompleted;
        }

        public void Add(IQQueryTask task)
        {
            Add(task, 1);
        }

        public void Add(IQPacket packet, IQResponseEventHandler responseHandler, object userState)
        {
            Add(packet, responseHandler, null, userState, 1);
        }

        public void Add(IQPacket packet, IQResponseEventHandler responseHandler, object userState, int weight)
        {
            Add(packet, responseHandler, null, userState, weight);
        }

        public void Add(IQPacket packet, IQResponseEventHandler responseHandler, SyncPageReadHandler pageHandler, object userState, int weight)
        {
            Add(new IQQueryTask(packet, responseHandler, pageHandler, null, userState), weight);
        }

        private void Add(IQQueryTask task, int weight)
        {
            if (task == null)
                return;
            weights[task] = weight;
            totalWeight += weight;
            base.Add(task);
        }

        protected override void PreExecuteTask(IAsyncTask subTask)
        {
            IQQueryTask task = subTask as IQQueryTask;
            if (task != null && task.Session == null)
                task.Session = session;
        }

        public override double GetItemWeight(IAsyncTask task, int taskCount, double totalWeight)
        {
            int weight;
            if (this.totalWeight == 0 || !weights.TryGetValue(task, out weight))
                return base.GetItemWeight(task, taskCount, totalWeight);
            return totalWeight * weight / this.totalWeight;
        }
    }
}
