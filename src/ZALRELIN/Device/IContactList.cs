/*
 * The contact collection adds blank or named contacts, removes by index, and finds a contact by
 * integer id or by a number string.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactList : IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, ICollection<IContact>, IDataItemList
    {
        object SyncRoot { get; }

        IContact Add();
        IContact Add(string givenName, string middleName, string familyName);
        void RemoveAt(int index);
        IContact Find(int id);
        IContact FindByNumber(string number);

        new IContact this[int index] { get; }
    }
}
