namespace ZALRELIN.Device
{
    public static class IFileMediaHelper
    {
        /// <summary>
        /// True when the media is on the device: not added in this session and not deleted. Media
        /// that is no data item is always there.
        /// </summary>
        public static bool ItemExists(this IFileMedia media)
        {
            IDataItem item = media as IDataItem;
            return item == null || (item.ItemState & (DataItemState.Unchanged | DataItemState.Modified)) != 0;
        }
    }
}
