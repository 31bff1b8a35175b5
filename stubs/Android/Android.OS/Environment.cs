// Stand-in for android.os.Environment: where the phone the program runs on has its card. The
// caller that plays the phone sets it; unset, it is /sdcard, as on a real phone.
namespace Android.OS
{
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory { get; set; } = new Java.IO.File("/sdcard");
    }
}
