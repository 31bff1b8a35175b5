/*
 * Converts SIP address contact rows to SingleItem and back. fill reads the address from cursor
 * column 1, and updateTo writes it to data1, returning false when the value is null or empty.
 */
using Android.Content;
using Android.Database;
using Android.Provider;

namespace ZALRELIN.DeviceHelper.AndroidHelper {
    public class LocalContactSipAddress : TContactItem<SingleItem> {
        public LocalContactSipAddress (ContentResolver contentResolver)
            : base (contentResolver) {
        }

        public override SingleItem fill (ICursor cursor, long data_id) {
            SingleItem singleItem = new SingleItem ();
            singleItem.setId(data_id);
            fillPrimaryCols (cursor, singleItem);
            singleItem.value = cursor.GetString (1);
            return singleItem;
        }

        public override bool updateTo (SingleItem item, ContentValues values) {
            updatePrimaryColumns (item, values);
            updateColumn (values, "data1", item.value);
            return (item.value != null && item.value.Length > 0);
        }

        public override string getMimeType () {
            return "vnd.android.cursor.item/sip_address";
        }
    }
}
