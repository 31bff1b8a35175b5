// Stand-in for android.app.Activity. The stand-in phone has no UI thread: an action given to
// RunOnUiThread runs at once on the caller's thread.
using System;
using Android.Content;

namespace Android.App
{
    public class Activity : Context
    {
        public void RunOnUiThread(Action action)
        {
            action();
        }
    }
}
