/*
 * Pairs a number with a contact's id and name, laid out sequentially in field order.
 */
using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SmsContactName
    {
        public string Number;
        public int ContactId;
        public string ContactName;
    }
}
