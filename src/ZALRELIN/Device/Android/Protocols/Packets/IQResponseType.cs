namespace ZALRELIN.Device.Android.Protocols.Packets
{
    /// <summary>
    /// How a request ended: the phone answered it, the phone answered with an error (or the request
    /// was cancelled), or the session was lost before the answer came.
    /// </summary>
    public enum IQResponseType
    {
        response,
        error,
        disconnected,
    }
}
