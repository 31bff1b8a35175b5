/*
 * Base contact property list: IList<T> plus Add for a blank entry, Find by id, and RejectChanges.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactPropertyList<T> : IList<T> where T : IContactProperty
    {
        T Add();
        T Find(int id);
        void RejectChanges();
    }

}
