/*
 * Contact accounts are read-only name, type and kind records. The list creates accounts with its
 * Add overloads and finds one by account name. Its indexer is get-only, so slots cannot be
 * overwritten.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IContactAccount
    {
        string Name { get; }
        string Type { get; }
        AccountKind Kind { get; }
        bool CanAdd { get; }
    }

    public interface IContactAccountList : IMobileReadSync, ICollection<IContactAccount>
    {
        IContactAccount Add();
        IContactAccount Add(string name);
        void RemoveAt(int index);

        IContactAccount Find(string accountName);

        new IContactAccount this[int index] { get; }
    }
}
