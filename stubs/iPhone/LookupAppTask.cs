// Stand-in for the host's look-up of an installed app through the iPhone's installation service
// (com.apple.mobile.installation_proxy); the phone answers from its list of apps.
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class LookupAppTask : AsyncTask
    {
        private readonly AMDevice device;
        private readonly string bundleId;

        public LookupAppTask(AMDevice device, string bundleId, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.device = device;
            this.bundleId = bundleId;
        }

        /// <summary>
        /// The phone's answer: LookupResult holds the app's information under its bundle id.
        /// </summary>
        public NSDictionary AppInfo { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            using (Service service = new Service(this.device, "com.apple.mobile.installation_proxy"))
            {
                NSDictionary options = new NSDictionary();
                options.Add("BundleIDs", new NSArray(new object[] { this.bundleId }));
                NSDictionary request = new NSDictionary();
                request.Add("Command", "Lookup");
                request.Add("ClientOptions", options);
                NSDictionary reply;
                if (service.Start() && service.SendPacket(request, NSPropertyListFormat.Xml) && service.ReceivePacket(out reply))
                {
                    this.AppInfo = reply;
                    return true;
                }
            }
            return false;
        }
    }
}
