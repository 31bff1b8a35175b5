// Stand-in for android.content.BroadcastReceiver: receives the intents sent to its Context.
namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
