// Stand-in for android.content.OperationApplicationException: a batch the provider refuses.
using System;

namespace Android.Content
{
    public class OperationApplicationException : Exception
    {
        public OperationApplicationException(string message)
            : base(message)
        {
        }
    }
}
