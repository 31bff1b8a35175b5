using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface ICalendarReminderList : ICollection<ICalendarReminderItem>
    {
        /// <summary>
        /// Minutes before the event; a negative value is after it.
        /// </summary>
        ICalendarReminderItem Add(long minutes);
    }
}
