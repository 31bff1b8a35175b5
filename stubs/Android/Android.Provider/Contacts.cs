// Stand-in for android.provider.Contacts, the old contacts API: the Uri of whole contacts.
namespace Android.Provider
{
    public static class Contacts
    {
        public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://contacts");
    }
}
