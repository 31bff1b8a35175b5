using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The stored fields of one data item. A copy is shallow: fields that hold lists or arrays are
    /// shared with the copy.
    /// </summary>
    public class DataRecord : ICloneable
    {
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
