// Stand-in for the flags of android.app.PendingIntent.
namespace Android.App
{
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000,
        UpdateCurrent = 0x08000000
    }
}
