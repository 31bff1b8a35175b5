// Stand-in for android.app.PendingIntent: an intent that another party (here the USB service)
// broadcasts later in the Context it was made in, with extras of its own added.
using Android.Content;

namespace Android.App
{
    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = intent;
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, new Intent(intent));
        }

        internal void Send(Intent fillIn)
        {
            Intent sent = new Intent(intent);
            sent.FillIn(fillIn);
            context.SendBroadcast(sent);
        }
    }
}
