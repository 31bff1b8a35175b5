using System.Collections;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list array. Its items are plain .NET values (string, long, double, bool,
    /// DateTime, byte[]), NSDictionary, NSArray or NSUID.
    /// </summary>
    public class NSArray : ArrayList
    {
        public NSArray()
        {
        }

        public NSArray(ICollection items)
            : base(items)
        {
        }
    }
}
