using System.Collections.Generic;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Saves queued until a commit. Outside a transaction a queued save runs at once. At the
    /// commit the queued contact saves of the phone's own store are written in batches of
    /// batchCount (all in one when it is not positive), the other saves one after another.
    /// </summary>
    class Transaction
    {
        private readonly object gate = new object();
        private List<AsyncTask> tasks = new List<AsyncTask>();
        private bool inTransaction;

        public bool InTransaction
        {
            get { return inTransaction; }
        }

        public void Begin()
        {
            lock (gate)
            {
                inTransaction = true;
                tasks = new List<AsyncTask>();
            }
        }

        public void AddTaskDelayCommit(AsyncTask task)
        {
            lock (gate)
            {
                if (inTransaction)
                {
                    tasks.Add(task);
                    return;
                }
            }
            task.Start();
        }

        /// <summary>
        /// The queued saves are dropped, unrun; they complete as failed.
        /// </summary>
        public void Rollback()
        {
            foreach (AsyncTask task in End())
                task.Cancel();
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler completed, object userState)
        {
            MultiAsyncTask commit = new MultiAsyncTask(completed, userState);
            List<ContactSaveTask> contacts = new List<ContactSaveTask>();
            foreach (AsyncTask task in End())
            {
                ContactSaveTask contact = task as ContactSaveTask;
                if (contact == null)
                {
                    commit.Add(task);
                    continue;
                }
                contacts.Add(contact);
                if (contacts.Count == batchCount)
                {
                    commit.Add(new BatchContactSaveTask(contacts, null, userState));
                    contacts = new List<ContactSaveTask>();
                }
            }
            if (contacts.Count > 0)
                commit.Add(new BatchContactSaveTask(contacts, null, userState));
            commit.Start();
            return commit;
        }

        private List<AsyncTask> End()
        {
            lock (gate)
            {
                inTransaction = false;
                List<AsyncTask> queued = tasks;
                tasks = new List<AsyncTask>();
                return queued;
            }
        }
    }
}
