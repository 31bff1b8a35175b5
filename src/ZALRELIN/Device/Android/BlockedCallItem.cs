/*
 * Wraps a blocked phone number as a syncable item and turns its pending change into an IQ set
 * packet carrying a BlockedNumberQuery. The public GetSaveTask picks add, remove or update from
 * ItemState, the private overload builds the packet from Getquery, and OnAddItem copies the
 * device-assigned id back after a successful add. The caller must start the returned task, and a
 * null result means nothing is sent.
 */
using System.Collections.Generic;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    class BlockedCallItem : BaseBlockedCallItem<BlockedCallItemRecord>
    {
        public BlockedCallItem(string number, string unCanonNumber)
        {
            this.Number = number;
            this.UnCanonNumber = unCanonNumber;
        }

        /// <summary>
        /// Returns null when no request is needed. A deleted item with Id 0 has no device record,
        /// so it is accepted locally and reported to completed as a successful Remove without any
        /// packet.
        /// </summary>
        public IQQueryTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            switch (this.ItemState)
            {
                case DataItemState.Add:
                    return this.GetSaveTask(MediaAction.add, this.OnAddItem, completed, userState);
                case DataItemState.Deleted:
                    if (this.Id == 0)
                    {
                        this.AcceptChanges();
                        if (completed != null)
                            completed(this, new SyncItemCompletedEventArgs(userState, this, Device.SyncResult.Success, 0, string.Empty, SyncItemAction.Remove));
                        return null;
                    }
                    else
                    {
                        return this.GetSaveTask(MediaAction.remove, null, completed, userState);
                    }
                case DataItemState.Modified:
                    return this.GetSaveTask(MediaAction.update, null, completed, userState);
                default:
                    return null;
            }
        }

        private IQQueryTask GetSaveTask(MediaAction action, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
        {
            IQPacket packet = new IQPacket(IQPacketType.set, new BlockedNumberQuery(action, this.Getquery()));
            return new DataItemIQQueryTask(this, packet, callback, completed, userState);
        }

        private BlockedNumberItem Getquery()
        {
            BlockedNumberItem item = new BlockedNumberItem();
            item.id = this.Id;
            item.originalnumber = this.Number;
            item.enumber = this.UnCanonNumber;

            return item;
        }

        /// <summary>
        /// Acts only on add responses. The first returned entry with a non-zero id becomes the
        /// device id; a response with no such entry leaves the item in the Add state.
        /// </summary>
        private void OnAddItem(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response && this.ItemState == DataItemState.Add)
            {
                BlockedNumberResponse response = e.GetResponse<BlockedNumberResponse>();
                if (response.items != null)
                {
                    foreach (BlockedNumberItem node in response.items)
                    {
                        if (node.id != 0)
                        {
                            this.Record.id = node.id;
                            this.AcceptChanges();
                            break;
                        }
                    }
                }
            }
        }
    }
}
