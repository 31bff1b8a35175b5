// Stand-in for the flags of android.app.PendingIntent.
namespace Android.App
{
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }
}
