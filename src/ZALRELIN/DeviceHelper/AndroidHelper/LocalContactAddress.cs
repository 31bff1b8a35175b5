/*
 * Converts postal-address contact data rows to TAddress objects and back. fill reads cursor
 * columns 1 and 4 to 10 by position, plus the type from columns 2 and 3. updateTo writes the same
 * fields to data1, data4 to data10 and the type columns data2 and data3. The constructor sets
 * minType to 1 and maxType to 3 for the base class.
 */
using Android.Content;
using Android.Database;
using Android.Provider;

namespace ZALRELIN.DeviceHelper.AndroidHelper {
    public class LocalContactAddress : TContactItem<TAddress> {
        public LocalContactAddress (ContentResolver contentResolver)
            : base (contentResolver) {
            minType = 1;
            maxType = 3;
        }

        public override TAddress fill (ICursor cursor, long data_id) {
            TAddress address = new TAddress ();
            address.setId(data_id);
            fillPrimaryCols (cursor, address);
            // Column index n lines up with data n in updateTo. For example, column 7 holds city,
            // which is written back to data7; the query's projection has to keep that order.
            address.formattedAddress = cursor.GetString (1);
            address.street = cursor.GetString (4);
            address.pobox = cursor.GetString (5);
            address.neighborhood = cursor.GetString (6);
            address.city = cursor.GetString (7);
            address.region = cursor.GetString (8);
            address.postcode = cursor.GetString (9);
            address.country = cursor.GetString (10);
            fillType (address, cursor, 2, 3);
            return address;
        }

        public override bool updateTo (TAddress item, ContentValues values) {
            updatePrimaryColumns (item, values);
            updateColumn (values, "data1", item.formattedAddress);
            updateColumn (values, "data4", item.street);
            updateColumn (values, "data5", item.pobox);
            updateColumn (values, "data6", item.neighborhood);
            updateColumn (values, "data7", item.city);
            updateColumn (values, "data8", item.region);
            updateColumn (values, "data9", item.postcode);
            updateColumn (values, "data10", item.country);
            updateType (item, values, "data2", 0, "data3");
            // Always true, because an address row is kept even when every field is empty.
            return true;
        }

        public override string getMimeType () {
            return "vnd.android.cursor.item/postal-address_v2";
        }
    }
}
