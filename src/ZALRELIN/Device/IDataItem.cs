/*
 * Change-tracked items and their owning lists. Attach ties an item to an owner through
 * IDataItemListInternal, and Detach unties it. Edits are bracketed by BeginEdit and then EndEdit
 * or CancelEdit, and are settled by AcceptChanges or RejectChanges. The owner is notified in
 * before/after pairs: Changing and Changed for actions, Commiting and Commited for states. The
 * public list reports commits through ItemCommited.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDataItem
    {
        void Attach(IDataItemListInternal owner);
        void Detach();

        void BeginEdit();

        void EndEdit();

        void CancelEdit();

        void AcceptChanges();

        void RejectChanges();

        void Delete();

        void SetModified();

        DataItemState ItemState { get; }

        object OriginalRecord { get; }

        object Record { get; }

        bool Modified { get; }
    }

    public interface IDataItemList : IEnumerable
    {
        bool Modified { get; }

        void RejectChanges();

        event DataItemCommitEventHandler ItemCommited;
    }

    public interface IDataItemListInternal
    {
        void ListRemove(IDataItem item);

        void RaiseItemChanging(IDataItem row, DataItemAction action);
        void RaiseItemChanged(IDataItem row, DataItemAction action);

        void RaiseItemCommiting(IDataItem row, DataItemState state);
        void RaiseItemCommited(IDataItem row, DataItemState state);
    }
}
