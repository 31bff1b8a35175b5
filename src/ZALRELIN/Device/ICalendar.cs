namespace ZALRELIN.Device
{
    /// <summary>
    /// A calendar of ICalendarList; saved one at a time.
    /// </summary>
    public interface ICalendar : ICalendarData, IMobileItemSync
    {
    }
}
