// Stand-in for android.content.ContentResolver on the stand-in phone, where the one provider is
// the contacts provider (ContactsProvider).
using System;
using System.Collections.Generic;
using Android.Database;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        readonly ContactsProvider contacts = new ContactsProvider();

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return contacts.Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            return contacts.Insert(url, values);
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            return contacts.Update(uri, values, where, selectionArgs);
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            return contacts.Delete(url, where, selectionArgs);
        }

        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            if (authority != ContactsProvider.Authority)
            {
                throw new ArgumentException("Unknown authority " + authority);
            }
            return contacts.ApplyBatch(this, operations);
        }
    }
}
