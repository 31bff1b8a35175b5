using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
	internal class AndroidWiFiConnection : WirelessConnection, IAndroidDeviceConnection
	{
		/// <summary>
		/// -1 means no port was given; the value is only stored and exposed through Port.
		/// </summary>
		private int port = -1;

		public AndroidWiFiConnection(string ipAddress, string manufacturer, string model, string IMEI, int port = -1) : base(GetBaseInfo(ipAddress, manufacturer, model, IMEI), DeviceConnectionMode.WifiLan)
		{
			this.port = port;
		}

		private static DeviceBaseInfo GetBaseInfo(string ipAddress, string manufacturer, string model, string IMEI)
		{
			// A known model keeps its alias, brand and icons, but the given IMEI and IP address
			// are used in both branches.
			DeviceBaseInfo baseInfo = Connection.USBDriverManager.FindDeviceInfoByModel(manufacturer, model);
			if(baseInfo == null)
				baseInfo = new DeviceBaseInfo(IMEI, ipAddress, string.Empty, manufacturer, string.Empty, model, MobilePlatformID.Android, string.Empty, string.Empty, false);
			else
				baseInfo = new DeviceBaseInfo(IMEI, ipAddress, baseInfo.Alias, baseInfo.Manufacturer, baseInfo.Brand, baseInfo.Model, MobilePlatformID.Android, baseInfo.SmallIcon, baseInfo.LargeIcon, baseInfo.IsUnknown);
			// Address is set explicitly so IsLocalConnection compares against the given IP.
			baseInfo.Address = ipAddress;
			return baseInfo;
		}

		/// <summary>
		/// No forwarding happens and localPort is left unchanged, yet true is returned so callers
		/// proceed.
		/// </summary>
		public bool Forward(IAsyncTaskExecution task, ref int localPort, int remotePort)
		{
			return true;
		}

		public bool UnForward(IAsyncTaskExecution task, int localPort)
		{
			return true;
		}

		public bool IsSupportADB => false;

		public override double ReadTransferRate
		{
			get
			{
				if(this.IsLocalConnection)
					return 209715200.0d;
				return base.ReadTransferRate;
			}
		}

		public override double WriteTransferRate
		{
			get
			{
				if(this.IsLocalConnection)
					return 209715200.0d;
				return base.WriteTransferRate;
			}
		}

		public bool IsLocalConnection => OSUtils.IsAndroid && DeviceInfo.Address == "127.0.0.1";

		public int Port
		{
			get { return this.port; }
			set { this.port = value; }
		}
	}
}
