// Stand-in for android.content.Context. A new Context is a new application on the stand-in
// phone: it has its own USB service and contacts provider, and delivers the broadcasts sent in it
// to the receivers registered with it, at once, on the sender's thread.
using System.Collections.Generic;
using Android.Hardware.Usb;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string UsbService = "usb";

        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        readonly UsbManager usbManager;
        readonly ContentResolver contentResolver = new ContentResolver();

        public Context()
        {
            usbManager = new UsbManager(this);
        }

        public Context ApplicationContext
        {
            get { return this; }
        }

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }

        /// <summary>
        /// Null for a service the stand-in does not have.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return name == UsbService ? usbManager : null;
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                receivers.RemoveAll(r => r.Key == receiver);
            }
        }

        public void SendBroadcast(Intent intent)
        {
            KeyValuePair<BroadcastReceiver, IntentFilter>[] targets;
            lock (receivers)
            {
                targets = receivers.ToArray();
            }
            foreach (var target in targets)
            {
                if (target.Value.HasAction(intent.Action))
                {
                    target.Key.OnReceive(this, intent);
                }
            }
        }
    }
}
