using System;
using System.Collections;
using System.Xml;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// One answer to a request. On a response GetResponse reads the answer's query element as the
    /// given response type; on an error ErrorCode and ErrorText say why. A response handler may put
    /// the items it made of a page into PageItems; they go to the page handler.
    /// </summary>
    public class IQResponseEventArgs : EventArgs
    {
        private readonly XmlElement query;

        public IQResponseEventArgs(IQResponseType state, object userState)
            : this(state, userState, null, 0, null)
        {
        }

        /// <summary>
        /// The answer of a task that did its work without the phone: success reads as response.
        /// </summary>
        public IQResponseEventArgs(TaskCompletedStatus status, object userState)
            : this(status == TaskCompletedStatus.Success ? IQResponseType.response : IQResponseType.error, userState)
        {
        }

        internal IQResponseEventArgs(IQResponseType state, object userState, XmlElement query, int errorCode, string errorText)
        {
            State = state;
            UserState = userState;
            this.query = query;
            ErrorCode = errorCode;
            ErrorText = errorText;
            if (query != null)
            {
                PageCount = ReadInt(query, "pagecount");
                Total = ReadInt(query, "total");
            }
        }

        public IQResponseType State { get; private set; }

        public object UserState { get; private set; }

        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }

        public ICollection PageItems { get; set; }

        internal int PageCount { get; private set; }

        internal int Total { get; private set; }

        /// <summary>
        /// The answer read as T; an answer without a query element gives an empty T.
        /// </summary>
        public T GetResponse<T>() where T : new()
        {
            if (query == null)
                return new T();
            return (T)IQPacket.GetSerializer(typeof(T), "query").Deserialize(new XmlNodeReader(query));
        }

        private static int ReadInt(XmlElement element, string name)
        {
            int value;
            int.TryParse(element.GetAttribute(name), out value);
            return value;
        }
    }
}
