using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The list of the phone's apps. The app on the phone does not serve it, so asking for it
    /// throws NotSupportedException.
    /// </summary>
    class AppListManager : IAppListManager
    {
        public AppListManager(AndroidDevice device)
        {
        }

        public IAppListItemList AppList
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Nothing is kept to mark.
        /// </summary>
        internal void MarkDirty()
        {
        }
    }
}
