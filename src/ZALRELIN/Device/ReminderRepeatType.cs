/*
 * How often a reminder repeats, with implicit values from Never 0 to Yearly 4. Week, Month and
 * Year equal Weekly, Monthly and Yearly.
 */
using System.Reflection;

namespace ZALRELIN.Device
{
    public enum ReminderRepeatType
    {
        [Obfuscation]
        Never = 0,
        [Obfuscation]
        Daily,
        [Obfuscation]
        Weekly,
        [Obfuscation]
        Monthly,
        [Obfuscation]
        Yearly,
        [Obfuscation]
        Week = Weekly,
        [Obfuscation]
        Month = Monthly,
        [Obfuscation]
        Year = Yearly,
    }
}
