namespace ZALRELIN.Device
{
    /// <summary>
    /// While a connection prevents events (a replug or driver install it started), those who watch
    /// the phone come and go leave them to it: it keeps its Plugged and Losted events, and the phone
    /// leaving is not the end of the connection. Begin and End calls nest.
    /// </summary>
    public interface IDeviceConnectionEventsPreventing
    {
        PreventingEvents PreventingEvents { get; }

        void BeginPreventEvents(PreventingEvents events);

        /// <summary>
        /// Ends the last BeginPreventEvents; with refresh the phone's details are read again, as
        /// the phone may have changed meanwhile.
        /// </summary>
        void EndPreventEvents(bool refresh);
    }
}
