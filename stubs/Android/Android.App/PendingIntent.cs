// Stand-in for android.app.PendingIntent: an intent that another party (here the USB service)
// broadcasts later in the Context it was made in, with extras of its own added. From API 31 the
// flags must say whether those extras may be added; only Mutable, which lets them in, is offered.
using System;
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
            if (Android.OS.Build.VERSION.SdkInt >= 31 && (flags & PendingIntentFlags.Mutable) == 0)
            {
                throw new ArgumentException("From API 31 a PendingIntent must be made Mutable or Immutable");
            }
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
