// Stand-in for android.provider.ContactsContract: the Uris of the contacts provider's tables.
namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
        }

        public static class RawContacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/raw_contacts");
        }

        public static class Data
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data");
        }

        public static class Groups
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/groups");
        }

        public static class CommonDataKinds
        {
            public static class Photo
            {
                public const string ContentItemType = "vnd.android.cursor.item/photo";
            }
        }
    }
}
