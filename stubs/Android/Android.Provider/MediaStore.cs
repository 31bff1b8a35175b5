// Stand-in for android.provider.MediaStore: the Uri of the audio files on external storage.
namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Audio
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}
