// Stand-in for android.os.Build: the maker, model and API level of the phone the program runs
// on. The caller that plays the phone sets them; unset, the phone is a current one of no named
// maker.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer { get; set; } = string.Empty;

        public static string Model { get; set; } = string.Empty;

        public static class VERSION
        {
            public static int SdkInt { get; set; } = 34;
        }
    }
}
