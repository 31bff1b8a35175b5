// Stand-in for android.content.ContentProviderOperation: one insert, update or delete of a batch.
namespace Android.Content
{
    public class ContentProviderOperation : Java.Lang.Object
    {
        internal enum Kind
        {
            Insert,
            Update,
            Delete
        }

        readonly Kind kind;
        readonly Android.Net.Uri uri;
        readonly ContentValues values;

        ContentProviderOperation(Kind kind, Android.Net.Uri uri, ContentValues values)
        {
            this.kind = kind;
            this.uri = uri;
            this.values = values;
        }

        public static Builder NewInsert(Android.Net.Uri uri)
        {
            return new Builder(Kind.Insert, uri);
        }

        public static Builder NewUpdate(Android.Net.Uri uri)
        {
            return new Builder(Kind.Update, uri);
        }

        public static Builder NewDelete(Android.Net.Uri uri)
        {
            return new Builder(Kind.Delete, uri);
        }

        internal ContentProviderResult Apply(ContentResolver resolver)
        {
            switch (kind)
            {
                case Kind.Insert:
                    return new ContentProviderResult(resolver.Insert(uri, values), 0);
                case Kind.Update:
                    return new ContentProviderResult(null, resolver.Update(uri, values, null, null));
                default:
                    return new ContentProviderResult(null, resolver.Delete(uri, null, null));
            }
        }

        public class Builder
        {
            readonly Kind kind;
            readonly Android.Net.Uri uri;
            ContentValues values = new ContentValues();

            internal Builder(Kind kind, Android.Net.Uri uri)
            {
                this.kind = kind;
                this.uri = uri;
            }

            /// <summary>
            /// Takes a copy, so the caller may reuse its values.
            /// </summary>
            public Builder WithValues(ContentValues values)
            {
                this.values = new ContentValues(values);
                return this;
            }

            public ContentProviderOperation Build()
            {
                return new ContentProviderOperation(kind, uri, values);
            }
        }
    }
}
