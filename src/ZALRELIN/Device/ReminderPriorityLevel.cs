/*
 * Reminder priority where a smaller nonzero value ranks higher: High 1, Medium 5, Low 9, and None
 * 0.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    public enum ReminderPriorityLevel
    {
        [Obfuscation]
        None = 0,
        [Obfuscation]
        High = 1,
        [Obfuscation]
        Medium = 5,
        [Obfuscation]
        Low = 9,
    }
}
