using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Protocols
{
    /// <summary>
    /// A sent request as a task: it completes when the phone has answered (the last page of a paged
    /// answer) or the session is lost; Response is the last answer.
    /// </summary>
    public interface IIQAsyncResult : IAsyncTask
    {
        IQResponseEventArgs Response { get; }
    }
}
