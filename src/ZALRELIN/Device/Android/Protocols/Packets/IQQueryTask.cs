namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// Sends one request on a session and completes when it is answered: successfully on a
    /// response, as failed on an error or a lost session (ErrorCode and ErrorText then say why).
    /// Each answer goes to the response handler; a paged answer is asked for page by page, and
    /// after each page the page handler gets the items the response handler put in PageItems.
    /// </summary>
    public class IQQueryTask : AsyncTask, IIQAsyncResult
    {
        private readonly IQResponseEventHandler responseHandler;
        private readonly SyncPageReadHandler pageHandler;
        private IQPacket query;
        private IQResponseEventArgs response;
        private Session.Reply reply;

        public IQQueryTask(IQPacket query, IQResponseEventHandler responseHandler, SyncPageReadHandler pageHandler, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.query = query;
            this.responseHandler = responseHandler;
            this.pageHandler = pageHandler;
        }

        public IQPacket Query
        {
            get { return query; }
        }

        public IQResponseEventArgs Response
        {
            get { return response; }
        }

        public Session Session { get; set; }

        public void Start(Session session)
        {
            Session = session;
            Start();
        }

        /// <summary>
        /// The request to send, asked for when the task runs; null sends nothing and succeeds.
        /// </summary>
        protected virtual IQPacket GetQuery()
        {
            return query;
        }

        protected override bool OnWork(object workUserState)
        {
            query = GetQuery();
            if (query == null)
                return true;
            for (int page = 0; ; page++)
            {
                query.Query.page = page;
                reply = Session.Send(query, UserState);
                IQResponseEventArgs e = reply.Wait();
                OnIQCompleted(this, e);
                if (e.State != IQResponseType.response)
                {
                    ErrorCode = e.ErrorCode;
                    ErrorText = e.ErrorText;
                    return false;
                }
                if (pageHandler != null && e.PageCount > 0)
                    pageHandler(this, new SyncPageReadEventArgs(page, e.PageCount, query.Query.pagesize, e.Total, e.PageItems));
                if (page >= e.PageCount - 1 || !CanContinue)
                    return true;
            }
        }

        /// <summary>
        /// Takes one answer: keeps it as Response and hands it to the response handler.
        /// </summary>
        public virtual void OnIQCompleted(object sender, IQResponseEventArgs e)
        {
            response = e;
            if (responseHandler != null)
                responseHandler(sender, e);
        }

        /// <summary>
        /// Stops waiting for the answer; the response handler gets it as an error.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            Session.Reply r = reply;
            if (r != null)
                Session.Forget(r, IQResponseType.error, -1, "Cancelled");
        }
    }
}
