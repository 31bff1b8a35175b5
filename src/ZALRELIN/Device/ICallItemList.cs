using System;
using System.Collections;

namespace ZALRELIN.Device
{
    public interface ICallItemList : ICollection, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype);

        ICallItem Find(int id);
    }
}
