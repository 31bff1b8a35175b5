/*
 * Handles group-membership contact rows. begin loads the ids of non-deleted groups, fill drops
 * memberships that point at a group missing from that list, and end closes the group cursor. Calls
 * run begin, then fill for each row, then end, and without begin every membership is accepted.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Provider;

namespace ZALRELIN.DeviceHelper.AndroidHelper {
    public class LocalContactGroup : TContactItem<SingleItem> {
        private ICursor groupCursor = null;

        public LocalContactGroup (ContentResolver contentResolver)
            : base (contentResolver) {
        }

        public void begin () {
            try {
                if (groupCursor == null) {
                    // A failed query is ignored and leaves groupCursor null, and fill then keeps
                    // every membership.
                    groupCursor = contentResolver.Query (ContactsContract.Groups.ContentUri, new String[] { "_id" }, "deleted=0", null, "_id");
                }
            } catch (Exception) {
            }
        }

        public void end () {
            if (groupCursor != null) {
                groupCursor.Close ();
                groupCursor = null;
            }
        }

        public override SingleItem fill (ICursor cursor, long data_id) {
            SingleItem singleItem = null;
            // A null group id in column 1 makes fill return null for this row.
            if (!cursor.IsNull (1)) {
                long group_id = cursor.GetLong (1);
                bool exists = true;
                // Scans the group cursor linearly on every call. An empty cursor leaves exists
                // true. With groups 3 and 5, a membership pointing to 4 returns null, while one
                // pointing to 5 yields value "5".
                if (groupCursor != null && groupCursor.MoveToFirst ()) {
                    long _id;
                    bool find = false;
                    do {
                        _id = groupCursor.GetLong (0);
                        if (group_id == _id) {
                            find = true;
                            break;
                        }
                    } while (groupCursor.MoveToNext ());

                    if (!find) {
                        exists = false;
                    }
                }

                if (exists) {
                    singleItem = new SingleItem ();
                    singleItem.setId (data_id);
                    fillPrimaryCols (cursor, singleItem);
                    singleItem.value = group_id.ToString ();
                }
            }
            return singleItem;
        }

        public override bool updateTo (SingleItem item, ContentValues values) {
            updatePrimaryColumns (item, values);
            updateColumn (values, "data1", item.value);
            // Returns false when the group id is null or empty, so no empty membership is reported
            // as valid.
            return (item.value != null && item.value.Length > 0);
        }

        public override string getMimeType () {
            return "vnd.android.cursor.item/group_membership";
        }
    }
}
