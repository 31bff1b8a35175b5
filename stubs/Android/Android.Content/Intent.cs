// Stand-in for android.content.Intent: an action with named extras.
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// A copy of the intent, with its extras.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action;
            FillIn(other);
        }

        public string Action { get; set; }

        public Intent PutExtra(string name, bool value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        /// <summary>
        /// Adds the other intent's extras to this one's.
        /// </summary>
        internal void FillIn(Intent other)
        {
            foreach (var extra in other.extras)
            {
                extras[extra.Key] = extra.Value;
            }
        }

        public Java.Lang.Object GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value as Java.Lang.Object : null;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is bool ? (bool)value : defaultValue;
        }
    }
}
