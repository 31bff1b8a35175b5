/*
 * Converts organization contact rows to TOrganization and back. fill reads columns 1 and 4 to 9 by
 * position, plus the type from columns 2 and 3, and updateTo writes the same fields to data1,
 * data4 to data9, data2 and data3. The constructor sets minType to 1 and maxType to 2 for the base
 * class.
 */
using Android.Content;
using Android.Database;
using Android.Provider;

namespace ZALRELIN.DeviceHelper.AndroidHelper {
    public class LocalContactOrganization : TContactItem<TOrganization> {
        public LocalContactOrganization (ContentResolver contentResolver)
            : base (contentResolver) {
            minType = 1;
            maxType = 2;
        }

        public override TOrganization fill (ICursor cursor, long data_id) {
            TOrganization org = new TOrganization ();
            org.setId(data_id);
            fillPrimaryCols (cursor, org);
            org.company = cursor.GetString (1);
            org.title = cursor.GetString (4);
            org.department = cursor.GetString (5);
            org.jobDescription = cursor.GetString (6);
            org.symbol = cursor.GetString (7);
            org.phoneticName = cursor.GetString (8);
            org.officeLocation = cursor.GetString (9);
            fillType (org, cursor, 2, 3);
            // A row without a type is given "1", so a type is always present after fill returns.
            if (string.IsNullOrEmpty(org.type)) {
                org.type = "1";
            }
            return org;
        }

        public override bool updateTo (TOrganization item, ContentValues values) {
            updatePrimaryColumns (item, values);
            updateColumn (values, "data1", item.company);
            updateColumn (values, "data4", item.title);
            updateColumn (values, "data5", item.department);
            updateColumn (values, "data6", item.jobDescription);
            updateColumn (values, "data7", item.symbol);
            updateColumn (values, "data8", item.phoneticName);
            updateColumn (values, "data9", item.officeLocation);
            updateType (item, values, "data2", 0, "data3");
            // Always true, so an organization row is kept even when all of its fields are empty.
            return true;
        }

        public override string getMimeType () {
            return "vnd.android.cursor.item/organization";
        }
    }
}
